using System;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.BackOffice
{
    /// <summary>
    /// Class DisplayUnlockData.
    /// </summary>
    public class DisplayUnlockData : BaseModel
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
        /// Gets or sets the activation date.
        /// </summary>
        /// <value>The activation date.</value>
        public DateTime ActivationDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is demo.
        /// </summary>
        /// <value><c>true</c> if this instance is demo; otherwise, <c>false</c>.</value>
        public bool IsDemo { get; set; }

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
        

        /// <summary>
        /// Creates the specified braterel company.
        /// </summary>
        /// <param name="brateRelCompany">The braterel company.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="activationDate">The activation date.</param>
        /// <param name="isDemo">if set to <c>true</c> [is demo].</param>
        /// <returns>DisplayUnlockData.</returns>
        public static DisplayUnlockData Create(string brateRelCompany, string partNumber, string serialNumber,
                                               DateTime activationDate, bool isDemo = false)
        {
            // DealerId is not set here and stays null; DateCreated and DateModified stay at
            // DateTime.MinValue until filled by the caller or store.
            return new DisplayUnlockData {
                                             BrateRelCompany = brateRelCompany,
                                             PartNumber      = partNumber,
                                             SerialNumber    = serialNumber,
                                             ActivationDate  = activationDate,
                                             IsDemo          = isDemo
                                         };
        }
    }
}
