using System.Web;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.DealerServices
{
    /// <summary>
    /// Class BrateRelCompanyBasicData.
    /// </summary>
    public class BrateRelCompanyBasicData : BaseModel
    {
        /// <summary>
        /// Gets or sets the company id.
        /// </summary>
        /// <value>The company id.</value>
        public string CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }


    }
}
