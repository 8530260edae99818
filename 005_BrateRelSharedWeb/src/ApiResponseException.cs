/*
 * Defines a serializable exception for a failed API call that carries an OAuth error code, a
 * service error code and the error contracts. It can be built from separate values or from a
 * contract. Its error contracts survive runtime serialization by being stored as JSON strings with
 * embedded type names. GetObjectData writes these values under fixed keys and the serialization
 * constructor reads the same keys back, so the two must stay in step. When those strings are read
 * back, every type name in them goes through a binder that limits which types may appear.
 */
namespace BrateRel.Shared.Web
{
    using System;
    using System.Net;
    using System.Runtime.Serialization;
    using global::SelnoRix.WebPlatform.Services.Contracts;
    using global::SelnoRix.WebPlatform.Services.Contracts.Errors;
    using BrateRel.Shared.Core;
    using BrateRel.Shared.Core.Attributes;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    [Serializable]
    public class ApiResponseException : SimpleApiException
    {
        /// <summary>
        /// These keys are shared by GetObjectData and the serialization constructor; renaming one
        /// makes data written under the old name unreadable.
        /// </summary>
        private const string ERROR_CODE_SERIALIZATION_KEY = "ApiResponseException.ErrorCode";
        private const string SELNORIX_CODE_SERIALIZATION_KEY = "ApiResponseException.SelnoRixErrorCode";
        private const string ERROR_CONTRACT_SERIALIZATION_KEY = "ApiResponseException.ErrorContract";
        private const string RAW_ERROR_CONTRACT_SERIALIZATION_KEY = "ApiResponseException.RawErrorContract";

        /// <summary>
        /// TypeNameHandling.All writes each object's type name, so a contract held as BaseContract
        /// comes back as its concrete type; the binder decides which named types are accepted on
        /// read.
        /// </summary>
        private static readonly JsonSerializerSettings s_JsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include,
                Formatting = Formatting.None,
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new ContractTypeBinder()
            };

        /// <summary>
        /// Resolves only contract types, value types from System and generic collections of them.
        /// </summary>
        private sealed class ContractTypeBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                {
                    throw new JsonSerializationException("Type '" + typeName + "' is not permitted in a serialized contract.");
                }

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so string[] passes and an array of a
                // type outside these rules does not.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                // Generic types from these two namespaces pass only if every type argument passes,
                // checked recursively; for example List<int> passes.
                if (type.IsGenericType && (type.Namespace == "System.Collections.Generic" || type.Namespace == "System"))
                {
                    foreach (var argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }

                    return true;
                }

                // Beyond primitives, enums and strings, System value types such as DateTime or
                // Guid and any type from the contracts assembly are accepted.
                return type.IsPrimitive
                       || type.IsEnum
                       || type == typeof(string)
                       || (type.IsValueType && type.Namespace == "System")
                       || type.Assembly == typeof(BaseContract).Assembly;
            }
        }

        public ApiResponseException(OAuthTwoErrorCode oAuthTwoErrorCode, HttpStatusCode statusCode, string selnoRixErrorCode, string errorMessage) : base(errorMessage)
        {
            ErrorCode = oAuthTwoErrorCode;
            HttpStatusCode = statusCode;
            SelnoRixErrorCode = selnoRixErrorCode;
        }

        public ApiResponseException(BaseStandardContract contract)
            : this(contract.OAuthTwoErrorCode,
                   (HttpStatusCode)contract.HttpStatusCode,
                   contract.ErrorCode,
                   contract.ErrorMessage)
        {
            // Both properties get the same object, and both stay null when the contract is not an
            // ErrorContract.
            RawErrorContract = ErrorContract = contract as ErrorContract;
        }

        public ApiResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                return;
            }

            ErrorCode = (OAuthTwoErrorCode)info.GetInt32(ERROR_CODE_SERIALIZATION_KEY);
            SelnoRixErrorCode = info.GetString(SELNORIX_CODE_SERIALIZATION_KEY);

            var serializedContract = info.GetString(ERROR_CONTRACT_SERIALIZATION_KEY);
            // A stored JSON "null" deserializes to null, so an exception serialized without
            // contracts comes back with null contract properties.
            ErrorContract = (ErrorContract)JsonConvert.DeserializeObject(serializedContract, s_JsonSerializerSettings);

            var serializedRawErrorContract = info.GetString(RAW_ERROR_CONTRACT_SERIALIZATION_KEY);
            RawErrorContract = (BaseContract)JsonConvert.DeserializeObject(serializedRawErrorContract, s_JsonSerializerSettings);
        }

        public OAuthTwoErrorCode ErrorCode { get; set; }
        public string SelnoRixErrorCode { get; set; }

        [UsedImplicitly]
        public ErrorContract ErrorContract { get; set; }
        public BaseContract RawErrorContract { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(ERROR_CODE_SERIALIZATION_KEY, (int)ErrorCode);
            info.AddValue(SELNORIX_CODE_SERIALIZATION_KEY, SelnoRixErrorCode);
            
            var serializedContract = JsonConvert.SerializeObject(ErrorContract, s_JsonSerializerSettings);
            info.AddValue(ERROR_CONTRACT_SERIALIZATION_KEY, serializedContract);

            var serializedRawErrorContract = JsonConvert.SerializeObject(RawErrorContract, s_JsonSerializerSettings);
            info.AddValue(RAW_ERROR_CONTRACT_SERIALIZATION_KEY, serializedRawErrorContract);

        }
    }
}
