namespace SelnoRix.WebPlatform.Services.Contracts.ImportService
{
    using Newtonsoft.Json;

    /// <summary>
    /// The result of a work request against the import service.
    /// Can contain work, or just ask the requester to wait, or to go away entirely.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WorkResponseContract : BaseContract
    {
        /// <summary>
        /// Parameterless constructor kept for deserialization. ResponseCode is required in the
        /// JSON, so it must still be set before serializing.
        /// </summary>
        public WorkResponseContract()
        {
        }

        /// <summary>
        /// Sets only the code; the message and time zone stay null until assigned.
        /// </summary>
        public WorkResponseContract(WorkResponseType responseCode)
        {
            ResponseCode = responseCode;
        }

        /// <summary>
        /// Gets or sets the response code.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "responseCode")]
        public WorkResponseType ResponseCode { get; set; }

        /// <summary>
        /// Gets or sets the response message.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "responseMessage")]
        public string ResponseMessage { get; set; }

        /// <summary>
        /// Gets or sets the time zone info for the user requesting the work
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "windowsTimeZoneId")]
        public string WindowsTimeZoneId { get; set; }
    }
}
