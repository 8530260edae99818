/*
 * Holds a consumer's public and private key pair and turns it into the Base64 digest used in an
 * Authorization header. The private key is masked wherever this class writes it out, in its JSON
 * string and in the debug log of the digest. Two instances are equal when both keys match
 * ordinally, and cloning copies both key strings into a new instance.
 */
using System;
using System.Text;
using BrateRel.Common.Security;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using log4net;
using Newtonsoft.Json;

namespace BrateRel.Shared.Web.OAuth2
{
    /// <summary>
    /// The private key is marked as a secure property, while the public key is plain data.
    /// </summary>
    public class ConsumerKeyData : BaseModel, IConcreteCloneable<ConsumerKeyData>, ICloneable, IEquatable<ConsumerKeyData>, ISecurePropertyModel
    {
        #region Constants
        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ConsumerKeyData));
        #endregion

        #region CTORS
        public ConsumerKeyData()
        {
        }

        public ConsumerKeyData(string publicKey, string privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }
        #endregion

        #region Public properties 
        public string PublicKey { get; set; }

        [SecureProperty]
        public string PrivateKey { get; set; }
        #endregion

        #region Data Access 
        /// <summary>
        /// Compute the consumer digest key that will utilze the public/private keys stored in this object. The digest key value is used in the 
        /// the Authorization header.
        /// </summary>
        /// <returns>Base 64 computed digest key.</returns>
        public string GetConsumerDigestKey()
        {
            // Both keys must be non-blank before the digest is built; the Guard calls stop here
            // before any encoding.
            Guard.IsNotNullOrWhiteSpace(PublicKey, nameof(PublicKey));
            Guard.IsNotNullOrWhiteSpace(PrivateKey, nameof(PrivateKey));
            // Joins the keys as "public:private", takes the ASCII bytes and encodes them as
            // Base64, so "ab" and "cd" give "ab:cd" and then "YWI6Y2Q="; characters outside ASCII
            // become '?'.
            string resultValue = Convert.ToBase64String(Encoding.ASCII.GetBytes(PublicKey + ":" + PrivateKey));
            // Only a masked form of the digest is logged, and only when debug logging is on.
            if (s_Log.IsDebugEnabled) s_Log.Debug($"{nameof(GetConsumerDigestKey)} method exit. result={SecureTokenData.GetLoggerFriendlyTokenValue(resultValue)}");
            return resultValue;
        }
        #endregion

        #region Overrides 
        public override string ToString()
        {
            try
            {
                var sb = new StringBuilder(1024);
                // Serializes every public property, so the raw private key is in the JSON until
                // the next step replaces it.
                sb.Append(JsonConvert.SerializeObject(this));
                // Replaces every occurrence of the private key text with its masked form,
                // including any match inside the public key; an empty or null key is skipped.
                if (!string.IsNullOrEmpty(PrivateKey))
                    sb.Replace(PrivateKey, SecureTokenData.GetLoggerFriendlyTokenValue(PrivateKey));
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // When serialization fails, returns the type name and the exception message
                // instead of throwing.
                return $"{GetType()}:{"Unable to get JSON string of ConsumerKeyData"}: {ex.Message}";
            }
        }
        #endregion

        #region Implementation of IConcreteCloneable<ConsumerKeyData>

        public ConsumerKeyData ConcreteClone()
        {
            return new ConsumerKeyData
            {
                PrivateKey = PrivateKey,
                PublicKey = PublicKey
            };
        }
        #endregion

        #region Implementation of ICloneable

        public object Clone()
        {
            return ConcreteClone();
        }

        #endregion

        #region Overrides of Object

        public override int GetHashCode()
        {
            StringComparer comparerOrdinal = StringComparer.Ordinal;
            unchecked
            {
                // A null or whitespace key adds 0 to the hash.
                var hashCode = (string.IsNullOrWhiteSpace(PrivateKey) ? 0 : comparerOrdinal.GetHashCode(PrivateKey));
                // Mixes in the public key with the common multiply-by-397 and XOR step; inside
                // unchecked, overflow wraps around instead of throwing.
                hashCode = (hashCode * 397) ^ (string.IsNullOrWhiteSpace(PublicKey) ? 0 : comparerOrdinal.GetHashCode(PublicKey));
                return hashCode;
            }
        }

        #endregion

        #region Implementation of IEquatable<ConsumerKeyData>

        public override bool Equals(object obj)
        {
            // Any object that is not a ConsumerKeyData becomes null here and compares unequal.
            return Equals(obj as ConsumerKeyData);
        }

        public bool Equals(ConsumerKeyData other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            var comparerOrdinal = StringComparer.Ordinal;
            // Ordinal comparison is case-sensitive, and two null keys count as equal.
            return comparerOrdinal.Equals(PrivateKey, other.PrivateKey) && comparerOrdinal.Equals(PublicKey, other.PublicKey);
        }
        #endregion

        #region Factory methods

        public static ConsumerKeyData Create(string publicAccessKey, string privateAccessKey)
        {
            return new ConsumerKeyData(publicAccessKey, privateAccessKey);
        }

        #endregion
    }
}
