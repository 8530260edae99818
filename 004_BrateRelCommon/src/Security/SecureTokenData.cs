using System;
using System.Collections.Generic;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Security
{
    /// <summary>
    /// Class SecureTokenData.
    /// </summary>
    public class SecureTokenData : BaseModel, ISecurePropertyModel {
        /// <summary>
        /// Created lazily on first ApplyMetadata, so Metadata stays null until a key has been
        /// added.
        /// </summary>
        private Dictionary<string, string> m_MetadataKeyValueMap;
        
        // CREATORS	
        
        /// <summary>
        /// Initializes the <see cref="SecureTokenData"/> class by creating the new Instance.
        /// </summary>
        public static SecureTokenData Create(string token) {
            
            return new SecureTokenData {
                                 Token = token
                             };
        }
        
        // PROPERTIES	
        
        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        [SecureProperty]
        public string Token {
            get { lock (this) { return m_Token; } }
            set { lock (this) { m_Token = value; } }
        }

        private string m_Token;
        
        

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }


        /// <summary>
        /// Gets the metadata key value map.
        /// </summary>
        /// <value>The metadata key value map.</value>
        [CanBeNull]
        public IReadOnlyDictionary<string, string> Metadata => m_MetadataKeyValueMap;

        /// <summary>
        /// Applies the metadata.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void ApplyMetadata([NotNull] string key, string value) {
            
            var metadataKeyValueMap = m_MetadataKeyValueMap;
            
            /* This is OK.  Even if there is a race condition on initialization, it will be ok since they should all be the same type. */
            if (metadataKeyValueMap == null) {
                
                lock (this) {

                    if (m_MetadataKeyValueMap == null) {

                        // Keys are case-insensitive, so "Source" and "source" replace each other.
                        m_MetadataKeyValueMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }

                    metadataKeyValueMap = m_MetadataKeyValueMap;
                }
            }

            // The write is done under the same lock, so concurrent ApplyMetadata calls are
            // serialized against each other.
            lock (this) {

                metadataKeyValueMap[key] = value;
            }
        }

        /// <summary>
        /// Utility method that creates a string representation, safe of Token exposure for using in loggers and other places where we do 
        /// not want to expose a security token value.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString() {
            
            // Token is swapped for its masked form only while the base string is built, then
            // restored; the object briefly holds the masked value during the call.
            lock (this) {

                var previousValue = Token;
                
                Token = GetLoggerFriendlyTokenValue(Token);
                
                try {

                    return base.ToString();
                } finally {

                    Token = previousValue;
                }
            }
            
        }

        /// <summary>
        /// Gets the logger friendly value.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>Token that cannot be used in a replay attack.</returns>
        public static string GetLoggerFriendlyTokenValue([CanBeNull] string token) {

            string loggerFriendlyValue;

            if (token == null) {

                loggerFriendlyValue = "{NULL}";
            } else if (string.IsNullOrWhiteSpace(token)) {

                loggerFriendlyValue = "{EMPTY}";
            } else if (token.Length <= 16) {

                // Tokens of 16 characters or fewer show nothing; 17 to 64 show the first 8, longer
                // ones the first 16. A 40-character token logs as its first 8 characters plus
                // "...".
                loggerFriendlyValue = "*****";
            } else if (token.Length <= 64) {

                loggerFriendlyValue = token.Substring(0, 8) + "...";
            } else {

                loggerFriendlyValue = token.Substring(0, 16) + "...";
            }

            return loggerFriendlyValue;
        }
    }
}
