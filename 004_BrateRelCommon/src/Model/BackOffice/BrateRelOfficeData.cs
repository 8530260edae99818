using System;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.BackOffice
{
    /// <summary>
    /// Class BrateRelOfficeData.
    /// </summary>
    public class BrateRelOfficeData : BaseModel
    {

        /// <summary>
        /// Gets or sets the braterel office.
        /// </summary>
        /// <value>The braterel office.</value>
        public BrateRelOfficeId BrateRelOffice { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the braterel company.
        /// </summary>
        /// <value>The braterel company.</value>
        public string BrateRelCompany { get; set; }

        /// <summary>
        /// Gets or sets the braterel company identifier.
        /// </summary>
        /// <value>The braterel company identifier.</value>
        public int BrateRelCompanyId { get; set; }

        /// <summary>
        /// Gets or sets the presentation order.
        /// </summary>
        /// <value>The presentation order.</value>
        public int PresentationOrder { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>The date created.</value>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the date modified.
        /// </summary>
        /// <value>The date modified.</value>
        public DateTime DateModified { get; set; }
    }
}
