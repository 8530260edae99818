/*
 * Carries a note payload string under the key data, which must be present and non-null when read
 * or written.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GeneralNoteInfoTransferContract : BaseStandardContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Always, PropertyName = "data")]
        public string NoteDataPayload { get; set; }
    }
}
