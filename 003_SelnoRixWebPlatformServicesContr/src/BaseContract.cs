using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;

using BrateRel.Shared.Core;

using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// A base class for service request and response contracts for this service contract project.
    /// </summary>
    /// <seealso cref="System.Object" />
    public abstract class BaseContract
    {
        // ----- FIELD

        /// <summary>
        /// The JSON serializer settings used when serializing this instance.
        /// </summary>
        private static readonly JsonSerializerSettings s_JsonSerializerSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Include,
                Formatting = Formatting.None
            };

        // ----- CONSTANTS

        /// <summary>
        /// The error message returned for <see cref="ToString"/> when JSON serialization fails.
        /// </summary>
        internal const string SERIALIZATION_TO_STRING_ERROR_MESSAGE = "Unable to convert to JSON";

        // ----- OVERRIDE

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A string that contains a JSON representation of this instance.</returns>
        public override string ToString()
        {
            try
            {
                return $"{GetType()}:{JsonConvert.SerializeObject(this, s_JsonSerializerSettings)}";
            }
            catch (Exception e)
            {
                return $"{GetType()}:{SERIALIZATION_TO_STRING_ERROR_MESSAGE}: {e.Message}";
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <param name="indented">if set to <c>true</c> the string will be indented.</param>
        /// <returns>A string that contains a JSON representation of this instance.</returns>
        public virtual string ToJson(
            bool indented = false)
        {
            try
            {
                return JsonConvert.SerializeObject(this, indented ? Formatting.Indented : Formatting.None);
            }
            catch (Exception e)
            {
                return $"{GetType()}:{SERIALIZATION_TO_STRING_ERROR_MESSAGE}: {e.Message}";
            }
        }
        
        // ----- INTERNAL

        /// <summary>
        /// Gets a value indicating whether this instance is a valid size for conversion to name value pairs.
        /// </summary>
        /// <value><c>true</c> if this instance is valid for name value pairs; otherwise, <c>false</c>.</value>
        protected virtual bool AllowNameValuePairs => true;

        /// <summary>
        /// Determines whether this instance is valid for name value pairs.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid for name value pairs; otherwise, <c>false</c>.</returns>
        public bool IsValidForNameValuePairs()
        {
            if (!AllowNameValuePairs)
            {
                return false;
            }
            //
            // Iterate each property of the class
            //
            var type = GetType();
            var jsonPropertyAttributeType = typeof (JsonPropertyAttribute);
            foreach (var propertyInfo in type.GetProperties())
            {
                // does the property have the Newtonsoft.Json.JsonPropertyAttribute attribute
                if (!IsNullOrEmpty(propertyInfo.GetCustomAttributes(jsonPropertyAttributeType, true)))
                {
                    //
                    // Determine if the underlying type of the property is a string or is a primitive
                    //
                    var propertyType = propertyInfo.PropertyType;
                    if (!propertyType.IsPrimitive &&
                        propertyType != typeof (DateTime) &&
                        propertyType != typeof (DateTime?) &&
                        propertyType != typeof (string))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified array is null or empty.
        /// </summary>
        /// <typeparam name="T">The generic array type.</typeparam>
        /// <param name="array">The array.</param>
        /// <returns><c>true</c> if <paramref name="array" /> is null or empty; otherwise, <c>false</c>.</returns>
        private static bool IsNullOrEmpty<T>(
            T[] array)
        {
            if (array == null || array.Length == 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Converts this instance to dictionary of name value pairs.
        /// </summary>
        /// <returns>A <see cref="Dictionary{String, String}"/> name value pairs for this instance.</returns>
        public virtual Dictionary<string, string> ToNameValuePairs()
        {
            //
            // Prepopulate dictionary to account for the number of properties in the derived class
            //
            var dictionary = new Dictionary<string, string>(12);
            //
            // Get the class Type and PropertyInfo instances
            //
            var type = GetType();
            var jsonPropertyAttributeType = typeof (JsonPropertyAttribute);
            foreach (var propertyInfo in type.GetProperties())
            {
                //
                // Get the Newtonsoft.Json.JsonPropertyAttribute attribute instance
                //
                var customAttributes = propertyInfo.GetCustomAttributes(jsonPropertyAttributeType, true);
                if (IsNullOrEmpty(customAttributes))
                {
                    continue;
                }
                //
                // The property name stored as the key in the dictionary
                //
                var key = ((JsonPropertyAttribute) customAttributes[0]).PropertyName;
                Guard.IsNotNull(key, nameof(key));
                //
                // Determine the property value and then add it to the dictionary
                //
                var propertyValue = propertyInfo.GetGetMethod().Invoke(this, null);
                if (propertyValue == null)
                {
                    dictionary[key] = string.Empty;
                    continue;
                }
                if (propertyValue is string)
                {
                    dictionary[key] = (string) propertyValue;
                    continue;
                }
                if (propertyValue is BaseContract)
                {
                    dictionary[key] = ((BaseContract) propertyValue).ToJson();
                    continue;
                }
                var passedValueType = propertyValue.GetType();
                if (passedValueType == typeof (DateTime))
                {
                    dictionary[key] = ((DateTime) propertyValue).ToString("o", CultureInfo.InvariantCulture);
                    continue;
                }
                if (passedValueType == typeof (DateTime?))
                {
                    dictionary[key] = ((DateTime?) propertyValue).Value.ToString("o", CultureInfo.InvariantCulture);
                    continue;
                }
                if (passedValueType.IsValueType)
                {
                    dictionary[key] = propertyValue.ToString();
                    continue;
                }
                dictionary[key] = propertyValue.ToString();
            }
            return dictionary;
        }
    }
}
