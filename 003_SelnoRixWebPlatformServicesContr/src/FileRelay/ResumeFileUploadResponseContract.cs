/*
 * Reports resumable upload progress: an exchange token plus the blocks already received and those
 * still missing. Both lists use AllowNull, so their keys must be present on deserialization but
 * may be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ResumeFileUploadResponseContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "exchangeToken")]
        public string ExchangeToken { get; set; }

        [JsonProperty(Order = 1, Required = Required.AllowNull, PropertyName = "receivedBlocks")]
        public List<FileUploadBlockContract> ReceivedBlocks { get; set; }

        [JsonProperty(Order = 2, Required = Required.AllowNull, PropertyName = "missingBlocks")]
        public List<FileUploadBlockContract> MissingBlocks { get; set; }
    }
}
