using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// The reset repository contract.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ResetRepositoryContract : AccountIdContract
    {
        /// <summary>
        /// Gets or sets the repository data.
        /// If the data is 128 characters or more, then this instance is not valid for
        /// name-value-pairs output.
        /// </summary>
        /// <value>
        /// The repository data.
        /// </value>
        [JsonProperty(
            Order = 10,
            Required = Required.Default,
            PropertyName = "repositoryData")]
        public string RepositoryData { get; set; }

        /// <summary>
        /// Gets or sets the length of the data.
        /// </summary>
        /// <value>
        /// The length of the data.
        /// </value>
        [JsonProperty(
            Order = 11,
            Required = Required.Default,
            PropertyName = "dataLength")]
        public int DataLength { get; set; }

        /// <summary>
        /// Gets or sets the data hash.
        /// </summary>
        /// <value>
        /// The data hash.
        /// </value>
        [JsonProperty(
            Order = 12,
            Required = Required.Default,
            PropertyName = "dataHash")]
        public Guid DataHash { get; set; }

        /// <summary>
        /// A RepositoryData of 128 or more characters makes the contract too large for name-value
        /// pairs. Callers must then send JSON instead. Example: 127 characters is allowed, 128 is
        /// refused. Null or empty data is always allowed.
        /// </summary>
        protected override bool AllowNameValuePairs
        {
            get
            {
                if (string.IsNullOrEmpty(RepositoryData) || RepositoryData.Length < 128)
                {
                    return true;
                }
                return false;
            }
        }

    }
}
