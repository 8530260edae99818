/*
 * Maps each SelnoRixEnvironment value to its server base URL and to the OAuth2 consumer key data
 * used with it, both by plain dictionary lookup. The two lookups use separate tables, so an
 * environment has to be present in both for both calls to work.
 */
using System.Collections.Generic;
using BrateRel.Shared.Web.OAuth2;

namespace LanvoTro.UI
{
    public static class SelnoRixEnvironmentSettings
    {
        /// <summary>
        /// Local and ArbitraryUrl map to empty strings, so GetEnvironmentUrl returns an empty
        /// string for those two rather than throwing.
        /// </summary>
        private static readonly Dictionary<SelnoRixEnvironment, string> s_SelnoRixUrls = new Dictionary<SelnoRixEnvironment, string> {
            { SelnoRixEnvironment.Local,        "" },
            { SelnoRixEnvironment.DevInt,       "https://dev.fieldportal.example" },
            { SelnoRixEnvironment.Qa,           "https://qa.fieldportal.example" },
            { SelnoRixEnvironment.Training,     "https://training.fieldportal.example" },
            { SelnoRixEnvironment.Stage,        "https://stage.fieldportal.example" },
            { SelnoRixEnvironment.Production,   "https://www.fieldportal.example" },
            { SelnoRixEnvironment.MbSelnoRix,        "https://sandbox1.fieldportal.example" },
            { SelnoRixEnvironment.MSquared,     "https://sandbox2.fieldportal.example" },
            { SelnoRixEnvironment.Castaways,    "https://sandbox3.fieldportal.example" },
            { SelnoRixEnvironment.Alpha,        "https://alpha.fieldportal.example" },
            { SelnoRixEnvironment.ArbitraryUrl, "" }
        };

        public static string GetEnvironmentUrl(SelnoRixEnvironment environment)
        {
            // Throws KeyNotFoundException for an environment that has no entry in s_SelnoRixUrls.
            return s_SelnoRixUrls[environment];
        }

        public static ConsumerKeyData GetConsumerKeyData(SelnoRixEnvironment environment)
        {
            // Each call builds a new ConsumerKeyData. The public key is the same literal for every
            // environment, and only the private key is looked up per environment.
            return new ConsumerKeyData
            {
                PublicKey = "<CONSUMER_PUBLIC_KEY>",
                PrivateKey = s_PrivateConsumerKeys[environment]
            };
        }

        /// <summary>
        /// Keep this in step with s_SelnoRixUrls. An environment missing here makes
        /// GetConsumerKeyData throw even if its URL exists.
        /// </summary>
        private static readonly Dictionary<SelnoRixEnvironment, string> s_PrivateConsumerKeys = new Dictionary<SelnoRixEnvironment, string> {
            { SelnoRixEnvironment.Local,        "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.DevInt,       "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.MbSelnoRix,        "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.ArbitraryUrl, "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.MSquared,     "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.Castaways,    "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.Alpha,        "<PRIVATE_CONSUMER_KEY_DEV>" },
            { SelnoRixEnvironment.Qa,           "<PRIVATE_CONSUMER_KEY_QA>" },
            { SelnoRixEnvironment.Training,     "<PRIVATE_CONSUMER_KEY_TRAINING>" },
            { SelnoRixEnvironment.Stage,        "<PRIVATE_CONSUMER_KEY_STAGE>" },
            { SelnoRixEnvironment.Production,   "<PRIVATE_CONSUMER_KEY_PRODUCTION>" }
        };

    }
}
