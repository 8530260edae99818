using System;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Model.BackOffice
{
    /// <summary>
    /// Class BrateRelCompanyData.
    /// </summary>
    public class BrateRelCompanyData : BaseModel
    {
        /// <summary>
        /// Company unique names; a company created through the two-argument constructor starts
        /// inactive.
        /// </summary>
        public const string BRATEREL_COMPANY      = "AGL";
        public const string BRATEREL_ASIA_COMPANY = "AGLAP";
        

        // CREATORS	
        public BrateRelCompanyData() { }

        public BrateRelCompanyData(string uniqueName,
                               string description) {

            UniqueName = uniqueName;
            Description = description;
            // New companies are inactive until explicitly switched on.
            IsActive = false;
        }

        // PROPERTIES	

        /// <summary>
        /// Gets or sets the braterel identifier.
        /// </summary>
        /// <value>The braterel identifier.</value>
        public int BrateRelCompanyId { get; set; }

        /// <summary>
        /// A unique identifier for this BrateRel company, such as "AGL" or "AGLAP".
        /// </summary>
        /// <value>The name of the unique.</value>
        public string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the description of the company.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive { get; set; }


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
