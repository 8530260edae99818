/*
 * Lists the unique ids of the files to download in one bulk request. The list is optional, so it
 * may be absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileRelayBulkDownloadRequestContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "fileUniqueIds")]
        public List<Guid> FileUniqueIds { get; set; }
    }
}
