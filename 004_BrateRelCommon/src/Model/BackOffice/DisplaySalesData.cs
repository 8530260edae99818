using System;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.BackOffice
{
    /// <summary>
    /// Class DisplaySalesData.
    /// </summary>
    public class DisplaySalesData : BaseModel
    {

        /// <summary>
        /// Gets or sets the braterel company.
        /// </summary>
        /// <value>The braterel company.</value>
        public string BrateRelCompany { get; set; }

        /// <summary>
        /// Gets or sets the dealer id.
        /// </summary>
        /// <value>The dealer id.</value>
        public string DealerId { get; set; }

        /// <summary>
        /// Gets or sets the part number.
        /// </summary>
        /// <value>The part number.</value>
        public string PartNumber { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the order date.
        /// </summary>
        /// <value>The order date.</value>
        public DateTime OrderDate { get; set; }

        /// <summary>
        /// Gets or sets the ship date.
        /// </summary>
        /// <value>The ship date.</value>
        public DateTime? ShipDate { get; set; }
    }
}
