/*
 * Server-side error variant. The base constructor runs first, so IsError and the invalid-request
 * code are kept while the status becomes 500. It adds a stack trace and an optional chain of
 * nested errors.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Errors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class InternalErrorContract : ErrorContract
    {
        public InternalErrorContract()
        {
            IsError = true;
            HttpStatusCode = 500;
        }

        [JsonProperty(Order = 20, Required = Required.AllowNull, PropertyName = "stackTrace")]
        public string StackTrace { get; set; }

        [JsonProperty(Order = 21, Required = Required.AllowNull, PropertyName = "nestedError")]
        public NestedErrorContract NestedError { get; set; }
    }
}
