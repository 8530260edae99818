/*
 * Adds a fluent null check that hands back the checked object for chaining. It also flattens a
 * BaseModel into a string dictionary by reflecting over its public properties, using each
 * property's JsonProperty name as the key and a text form of its current value as the value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// A fluent null guard on any class, and flattening of a BaseModel to a key/value map keyed by JSON
    /// property names.
    /// </summary>
    public static class BaseModelExtensions
    {
        /// <summary>
        /// Passes the model through unchanged once Guard.IsNotNull accepts it, so the check can sit
        /// inline, as in x.IsNotNull("msg").Member.
        /// </summary>
        [ContractAnnotation("model:null => halt")]
        public static TModel IsNotNull<TModel>(this TModel model, string message)
            where TModel : class
        {
            Guard.IsNotNull(model, nameof(model), message);
            return model;
        }

        /// <summary>
        /// Properties with no JsonProperty attribute are skipped. A null value becomes an empty
        /// string, and a DateTime uses the round-trip "o" format in the invariant culture, so the
        /// text does not depend on the current culture.
        /// </summary>
        public static Dictionary<string, string> ToNameValuePairs(this BaseModel model)
        {
            var values = new Dictionary<string, string>(12);
            Type type = model.GetType();

            Type jsonType = typeof(JsonPropertyAttribute);
            foreach (PropertyInfo pi in type.GetProperties())
            {
                object[] attributes = pi.GetCustomAttributes(jsonType, inherit: true);

                // Every branch ends with break, so only the first JsonProperty attribute found on
                // a property sets its entry.
                foreach (JsonPropertyAttribute jsonProperty in attributes)
                {
                    // The indexer assigns rather than adds, so a later property with the same JSON
                    // name overwrites the earlier entry.
                    string key = jsonProperty.PropertyName;

                    // A JsonProperty declared without a name has a null PropertyName, and
                    // Dictionary does not accept a null key, so the guard checks it first.
                    Guard.IsNotNull(key, nameof(key));

                    object val = pi.GetGetMethod().Invoke(model, null);

                    if (val == null)
                    {
                        values[key] = string.Empty;
                        break;
                    }

                    if (val is string castString)
                    {
                        values[key] = castString;
                        break;
                    }

                    Type t = val.GetType();
                    if (t == typeof(DateTime))
                    {
                        values[key] = ((DateTime)val).ToString("o", CultureInfo.InvariantCulture);
                        break;
                    }

                    if (t == typeof(DateTime?))
                    {
                        values[key] = ((DateTime?)val).Value.ToString("o", CultureInfo.InvariantCulture);
                        break;
                    }

                    if (t.IsValueType)
                    {
                        values[key] = val.ToString();
                        break;
                    }

                    values[key] = val.ToString();
                    break;
                }
            }

            return values;
        }
    }
}
