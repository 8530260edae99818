using System;
using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.BackOffice
{
    /// <summary>
    /// Class BrateRelPartData.
    /// </summary>
    public class BrateRelPartData : BaseModel
    {
        /// <summary>
        /// Placeholder texts shared by the missing-part sentinel and key fallback.
        /// </summary>
        public const string DOES_NOT_EXIST = "Does not exist.";
        public const string UNKNOWN        = "Unknown";
        
        // PROPERTIES	

        /// <summary>
        /// Gets or sets the braterel part identifier.
        /// </summary>
        /// <value>The braterel part identifier.</value>
        public int BrateRelPartId { get; set; }

        /// <summary>
        /// Gets or sets the braterel company.
        /// </summary>
        /// <value>The braterel company.</value>
        public string BrateRelCompany { get; set; }

        /// <summary>
        /// Gets or sets the part number.
        /// </summary>
        /// <value>The part number.</value>
        public string PartNumber { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is for sale.
        /// </summary>
        /// <value><c>true</c> if this instance is for sale; otherwise, <c>false</c>.</value>
        public bool IsForSale { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show on web].
        /// </summary>
        /// <value><c>true</c> if [show on web]; otherwise, <c>false</c>.</value>
        public bool ShowOnWeb { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is for sale on web.
        /// </summary>
        /// <value><c>true</c> if this instance is for sale on web; otherwise, <c>false</c>.</value>
        public bool IsForSaleOnWeb { get; set; }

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


        #region Conversion

        /// <summary>
        /// Converts to partkey.
        /// </summary>
        /// <returns>BrateRelPartKey.</returns>
        public BrateRelPartKey ToPartKey()
        {
            // Null company or part number fall back to the same placeholders used by
            // CreateDoesNotExistPart, so a key is always built; a missing company gives "Unknown"
            // and a missing part "UNKNOWN-1".
            return new BrateRelPartKey(BrateRelCompany ?? UNKNOWN, PartNumber ?? "UNKNOWN-1");
        }

        #endregion

        
        /// <summary>
        /// Sentinel part for lookups that found nothing: id -1 cannot clash with real ids if those
        /// are positive, and its key matches ToPartKey on an empty part.
        /// </summary>
        public static BrateRelPartData CreateDoesNotExistPart() =>
            new BrateRelPartData {
                                     BrateRelPartId   = -1,
                                     BrateRelCompany = UNKNOWN,
                                     PartNumber      =  "UNKNOWN-1",
                                     Description     = DOES_NOT_EXIST

                          };
    }
}
