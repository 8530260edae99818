namespace SelnoRix.WebPlatform.Services.Contracts.Licenses
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// License is the basis of access to the performance portal.
    /// A farmer’s employees, ag consultants and equipment dealers may all need different licenses to assist the farmer’s performance portal.
    /// Our licenses primarily cover two products: AgControl 400 (AC400) and the performance portal.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LinkedLicenseContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the type of product the license applies to.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "brateRelProduct")]
        public string BrateRelProduct { get; set; }

        /// <summary>
        /// Gets or sets the license number used during activation and deactivation of an existing license.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "installId")]
        public int InstallId { get; set; }

        /// <summary>
        /// Gets or sets the ID that was generated on the SelnoRix licensing server for this license.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "unlockId")]
        public int UnlockId { get; set; }

        /// <summary>
        /// Gets or sets the license activation date.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "activationDate")]
        public DateTime ActivationDate { get; set; }

        /// <summary>
        /// Gets or sets the license expiration date.
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "expirationDate")]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the name of the license.
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// This member and the next two are always written, even when unset. A DateTime that was
        /// never assigned is sent as its minimum value and a watermark as 0.
        /// </summary>
        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "dateCreated")]
        public DateTime DateCreated { get; set; }

        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "dateModified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// This is a long, so a missing JSON value deserializes as 0, with no way to tell it apart
        /// from a real 0.
        /// </summary>
        [JsonProperty(Order = 8, Required = Required.Default, PropertyName = "watermark")]
        public long Watermark { get; set; }
    }
}
