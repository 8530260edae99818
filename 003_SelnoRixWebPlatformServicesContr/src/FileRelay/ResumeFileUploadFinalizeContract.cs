/*
 * Finishes a resumable upload by sending back an exchange token, which may be left out of the
 * JSON.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ResumeFileUploadFinalizeContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "exchangeToken")]
        public string ExchangeToken { get; set; }
    }
}
