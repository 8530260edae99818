using BrateRel.Common.Exceptions;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Model.DealerServices
{
    /// <summary>
    /// Class BrateRelDealerData.
    /// </summary>
    public class BrateRelDealerData : BaseModel
    {
        /// <summary>
        /// Gets or sets the company identifier.
        /// </summary>
        /// <value>The company identifier.</value>
        public string CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the dealer identifier.
        /// </summary>
        /// <value>The dealer identifier.</value>
        public string DealerId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reseller.
        /// </summary>
        /// <value><c>true</c> if this instance is reseller; otherwise, <c>false</c>.</value>
        public bool IsReseller { get; set; }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>The error code.</value>
        public BrateRelErrorCodeType ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public AddressBasicData Address { get; set; }
    }
}
