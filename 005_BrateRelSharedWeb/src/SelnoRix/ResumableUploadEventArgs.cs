/*
 * Event data reporting the progress of a resumable upload: the phase reached, the contract
 * involved, the retry count, the file area and, when known, the total block count. The phase enum
 * serializes as its member name through StringEnumConverter.
 */
using SelnoRix.WebPlatform.Services.Contracts;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Events;
using BrateRel.Shared.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Shared.Web.SelnoRix
{
    public sealed class ResumableUploadEventArgs : BaseEventArgs
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ResumableUploadPhase {
            Unknown,
            BeginUpload,
            SendBlocks,
            PreFinalize,
            Finalize,
            SendMissingBlocks,
            Complete,
            /// <summary>
            /// The explicit 10 leaves 7 through 9 unused, while Unknown through Complete take 0
            /// through 6.
            /// </summary>
            PerformingDirectFileUploadInstead = 10
        }

        public ResumableUploadPhase UploadPhase { get; set; }

        [CanBeNull]
        public BaseContract Contract { get; set; }

        public int RetryCount { get; set; }
        public SelnoRixFileAreaType FileArea { get; set; }

        public int? TotalBlocks { get; set; }
    }
}
