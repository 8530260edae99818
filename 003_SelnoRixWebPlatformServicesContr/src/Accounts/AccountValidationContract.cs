/*
 * Carries a list of validation error messages as JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// Without OptIn, Json.NET uses opt-out here: every public property, inherited ones included,
    /// is serialized unless it is ignored.
    /// </summary>
    [JsonObject]
    public class AccountValidationContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "validationErrorMessages")]
        public List<String> ValidateErrorMessages { get; set; }
    }
}
