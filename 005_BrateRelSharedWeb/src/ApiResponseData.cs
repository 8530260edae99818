/*
 * Wraps the outcome of an API call: either a typed response contract or an error contract, plus
 * the raw error contract as received. The private status, message and OAuth code properties fall
 * back to OK, empty and None when no error contract is present. ToApiResponseException gathers
 * these values into an exception that also carries both error contracts.
 */
namespace BrateRel.Shared.Web
{
    using System.Net;
    using global::SelnoRix.WebPlatform.Services.Contracts;
    using global::SelnoRix.WebPlatform.Services.Contracts.Errors;
    using BrateRel.Shared.Core;
    using BrateRel.Shared.Core.Attributes;
    
    public class ApiResponseData<TResponseContract> : BaseModel, IApiResponseData
        where TResponseContract : BaseContract
    {
        public TResponseContract ResponseContract { get; set; }

        [UsedImplicitly]
        public ErrorContract ErrorContract { get; set; }
        public BaseContract RawErrorContract { get; set; }

        /// <summary>
        /// True only for an error that reports a required auth token together with HTTP 401; any
        /// other combination, or no error contract at all, yields false.
        /// </summary>
        public bool IsSelnoRixBearerTokenError
        {
            get
            {
                return ErrorContract != null
                       && ErrorContract.IsError
                       && ErrorContract.OAuthTwoErrorCode == OAuthTwoErrorCode.AAuthTokenRequired
                       && ErrorContract.HttpStatusCode == (int)HttpStatusCode.Unauthorized;
            }
        }

        public bool IsError
        {
            get
            {
                return ErrorContract != null && ErrorContract.IsError;
            }
        }

        private HttpStatusCode StatusCode
        {
            get
            {
                if (ErrorContract == null)
                {
                    return HttpStatusCode.OK;
                }

                return (HttpStatusCode)ErrorContract.HttpStatusCode;
            }
        }

        private string ErrorMessage
        {
            get
            {
                return ErrorContract?.ErrorMessage ?? string.Empty;
            }
        }

        private OAuthTwoErrorCode OAuthTwoErrorCode
        {
            get
            {
                return ErrorContract?.OAuthTwoErrorCode ?? OAuthTwoErrorCode.None;
            }
        }

        public ApiResponseException ToApiResponseException()
        {
            // Without an error contract the code becomes "?", the status OK and the message empty,
            // so the exception can still be built.
            var selnoRixErrorCode = ErrorContract != null ? ErrorContract.ErrorCode : "?";

            return new ApiResponseException(OAuthTwoErrorCode, StatusCode, selnoRixErrorCode, ErrorMessage)
                       {
                           ErrorContract = ErrorContract, 
                           RawErrorContract = RawErrorContract
                       };
        }

        /// <summary>
        /// Returns the same object as ResponseContract, typed as its base.
        /// </summary>
        public BaseContract BaseResponseContract => ResponseContract;
    }
}
