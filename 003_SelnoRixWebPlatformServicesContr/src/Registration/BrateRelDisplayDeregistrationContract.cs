/*
 * Holds the single identifier sent to deregister a display. It is optional on read, so an absent
 * key deserializes as Guid.Empty.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class BrateRelDisplayDeregistrationContract : BaseContract
    {
        [JsonProperty(PropertyName = "universalIdentifier", Required = Required.Default, Order = 0)]
        public Guid UniversalIdentifier { get; set; }
    }
}
