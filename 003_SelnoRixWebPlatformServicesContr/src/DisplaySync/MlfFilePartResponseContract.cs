/*
 * Returns one part of a log file. It carries the byte range and the logical packet range the part
 * covers, the file id, an MD5 value and the file's total size. MlfStream carries the part's
 * content next to the contract but is never part of the JSON.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using BrateRel.Shared.Core;
    using BrateRel.Shared.Core.Attributes;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MlfFilePartResponseContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "startByteIndex")]
        public ulong StartByteIndex { get; set; }

        [JsonProperty(Order = 1, Required = Required.DisallowNull, PropertyName = "endByteIndex")]
        public ulong EndByteIndex { get; set; }

        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "startLogicalPacketId")]
        public ulong StartLogicalPacketId { get; set; }

        [JsonProperty(Order = 3, Required = Required.DisallowNull, PropertyName = "endLogicalPacketId")]
        public ulong EndLogicalPacketId { get; set; }

        [JsonProperty(Order = 4, Required = Required.DisallowNull, PropertyName = "mlfId")]
        public Guid MlfId { get; set; }

        /// <summary>
        /// An MD5 digest is 16 bytes, the same size as a Guid, so the hash is carried as a Guid.
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.DisallowNull, PropertyName = "md5Hash")]
        public Guid Md5Hash { get; set; }

        /// <summary>
        /// TotalMlfSize lets a caller tell whether EndByteIndex has reached the end of the file.
        /// </summary>
        [JsonProperty(Order = 6, Required = Required.DisallowNull, PropertyName = "totalMlfSize")]
        public ulong TotalMlfSize { get; set; }

        /// <summary>
        /// JsonIgnore keeps the stream out of the serialized body, so it must be passed and
        /// disposed separately from the JSON.
        /// </summary>
        [JsonIgnore]
        [Bookkeeping]
        public System.IO.Stream MlfStream { get; set; }
    }
}
