/*
 * Carries a product payload string under the key data. Unlike the note and agronomic transfer
 * contracts, this key is optional.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ProductTransferContract: BaseStandardContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "data")]
        public String ProductTransferPayload { get; set; }
    }
}
