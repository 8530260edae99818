/*
 * Base error payload whose parameterless constructor marks the response as an error with status
 * 400 and the invalid-request code. The copy constructor does not run that constructor, so those
 * defaults are not set here, and it brings along request data and extra error information only
 * when the source is itself an error. errorType comes from the runtime class name, so subclasses
 * report their own name without setting anything.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Errors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ErrorContract : BaseStandardContract
    {
        public ErrorContract()
        {
            IsError = true;
            HttpStatusCode = 400;
            OAuthTwoErrorCode = OAuthTwoErrorCode.InvalidRequest;
        }

        public ErrorContract(BaseStandardContract contract) : base(contract)
        {
            // For a plain BaseStandardContract source the two error-only fields stay null.
            if (contract is ErrorContract error)
            {
                RequestData = error.RequestData;
                AdditionalErrorInformation = error.AdditionalErrorInformation;
            }
        }

        [JsonProperty(Order = 10, Required = Required.AllowNull, PropertyName = "errorType")]
        public virtual string ErrorType
        {
            get
            {
                return GetErrorType();
            }
        }

        [JsonProperty(Order = 11, Required = Required.AllowNull, PropertyName = "requestData")]
        public object RequestData { get; set; }

        [JsonProperty(Order = 12, Required = Required.AllowNull, PropertyName = "additionalErrorInformation")]
        public object AdditionalErrorInformation { get; set; }

        /// <summary>
        /// Returns the runtime type's name, so an InternalErrorContract yields
        /// "InternalErrorContract".
        /// </summary>
        protected virtual string GetErrorType()
        {
            return GetType().Name;
        }
    }
}
