/*
 * Holds a response's content type, optional length and body stream; the stream is excluded from
 * JSON and may be null.
 */
using BrateRel.Shared.Core;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.IO;

namespace BrateRel.Shared.Web.SelnoRix
{
    public class SelnoRixStreamResponse : BaseModel
    {
        public string ContentType { get; set; }
        public long? ContentLength { get; set; }

        [JsonIgnore]
        [CanBeNull]
        public Stream ResponseStream { get; set; }
    }
}
