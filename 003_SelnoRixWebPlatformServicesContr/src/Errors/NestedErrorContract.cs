/*
 * One link in a chain of errors: a required message, an optional stack trace and a further
 * NestedErrorContract. The chain ends where nestedError is null.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Errors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NestedErrorContract : BaseContract
    {
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty(Order = 2, Required = Required.AllowNull, PropertyName = "stackTrace")]
        public string StackTrace { get; set; }

        [JsonProperty(Order = 3, Required = Required.AllowNull, PropertyName = "nestedError")]
        public NestedErrorContract NestedError { get; set; }
    }
}
