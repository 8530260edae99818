using System;

using SelnoRix.WebPlatform.Services.Contracts.Errors;

using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// Base class for all standard service response wrappers (contracts).
    /// </summary>
    /// <seealso cref="SelnoRix.WebPlatform.Services.Contracts.BaseContract" />
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public abstract class BaseStandardContract : BaseContract
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStandardContract" /> class.
        /// </summary>
        protected BaseStandardContract()
        {
            //
            // Set defaults
            //
            IsError = false;
            // A fresh contract describes a successful call; the defaults stay in place until an
            // error path overwrites them.
            HttpStatusCode = 200;
            // The error code is marked Required.Always, so it gets an explicit value here rather
            // than relying on the enum's default.
            OAuthTwoErrorCode = OAuthTwoErrorCode.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseStandardContract" /> class.
        /// </summary>
        /// <param name="contract">The contract.</param>
        protected BaseStandardContract(BaseStandardContract contract)
        {
            // Copy constructor for re-wrapping a response with a different payload type. It copies
            // only the status, error and timing fields, never any Data.
            IsError = contract.IsError;
            OAuthTwoErrorCode = contract.OAuthTwoErrorCode;
            ErrorCode = contract.ErrorCode;
            ErrorMessage = contract.ErrorMessage;
            HttpStatusCode = contract.HttpStatusCode;
            // The timings are copied so that ResponseDurationMs on the new wrapper matches the
            // source.
            RequestStartTime = contract.RequestStartTime;
            RequestEndTime = contract.RequestEndTime;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="StandardContract{T}" /> indicates error.
        /// </summary>
        /// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "isError")]
        public bool IsError { get; set; }

        /// <summary>
        /// Gets or sets the OAuth2 error code.
        /// </summary>
        /// <value>The OAuth2 error.</value>
        [JsonProperty(
            Order = 1,
            Required = Required.Always,
            PropertyName = "error")]
        public OAuthTwoErrorCode OAuthTwoErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>The error code.</value>
        [JsonProperty(
            Order = 2,
            Required = Required.Default,
            PropertyName = "errorCode")]
        public string ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        [JsonProperty(
            Order = 3,
            Required = Required.Default,
            PropertyName = "error_description")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the HTTP status code.
        /// </summary>
        /// <value>The HTTP status code.</value>
        [JsonProperty(
            Order = 4,
            Required = Required.Always,
            PropertyName = "httpStatusCode")]
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Gets or sets the request start time.
        /// </summary>
        /// <value>The request start time.</value>
        [JsonProperty(
            Order = 5,
            Required = Required.Always,
            PropertyName = "requestStartTime")]
        public DateTime RequestStartTime { get; set; }

        /// <summary>
        /// Gets or sets the request end time.
        /// </summary>
        /// <value>The request end time.</value>
        [JsonProperty(
            Order = 6,
            Required = Required.Always,
            PropertyName = "requestEndTime")]
        public DateTime RequestEndTime { get; set; }

        /// <summary>
        /// Gets the response duration in milliseconds.
        /// </summary>
        /// <value>The response duration.</value>
        [JsonProperty(
            Order = 7,
            Required = Required.Always,
            PropertyName = "responseDurationMs")]
        public double ResponseDurationMs
        {
            get
            {
                // An unset time stays at DateTime.MinValue. Measuring against it would give a huge
                // bogus duration, so a missing endpoint yields NaN instead.
                if (RequestStartTime == DateTime.MinValue || RequestEndTime == DateTime.MinValue)
                {
                    return double.NaN;
                }
                // Example: start 10:00:00.000 and end 10:00:01.250 give 1250. The result is
                // negative if the end precedes the start.
                return (RequestEndTime - RequestStartTime).TotalMilliseconds;
            }
        }
    }
}
