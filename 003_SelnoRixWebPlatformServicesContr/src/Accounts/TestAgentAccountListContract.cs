/*
 * Wraps a list of account records under the key testAgentAccounts; the key is optional, so an
 * absent list stays null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class TestAgentAccountListContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "testAgentAccounts")]
        public List<AccountContract> TestAgentAccounts { get; set; }
    }
}
