/*
 * Copies an HTTP response's status code and header values onto the properties of a contract object
 * that are marked with HttpStatusAttribute or HttpHeaderAttribute.
 * BindStatusAndHeaderValuesToProperties hands off to a generic static mapper. That mapper's static
 * constructor scans the contract type once per closed type T and keeps one mapper object per
 * marked property. Each call runs every status mapper and then every header mapper, and each
 * mapper converts the raw value to the property's type before setting it with reflection. A
 * property of an unsupported type raises FatalBindingException during mapping, not during the
 * scan.
 */
namespace BrateRel.Shared.Web
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http.Headers;
    using System.Reflection;
    using global::SelnoRix.WebPlatform.Services.Contracts;
    using BrateRel.Shared.Core;
    using log4net;

    public class AttributeContractBinder : IComplexContractBinder
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(AttributeContractBinder));

        public void BindStatusAndHeaderValuesToProperties<T>(T contract, HttpStatusCode status, HttpResponseHeaders headers)
        {
            // The mapper is chosen by the compile-time type T, so properties declared only on a
            // derived runtime type are not scanned.
            ResponseToPropertyMapper<T>.MapToProperties(contract, status, headers);
        }

        internal static class ResponseToPropertyMapper<T>
        {
            private static readonly HeaderMapper[] s_HeaderMappers;
            private static readonly StatusMapper[] s_StatusMappers;

            /// <summary>
            /// Runs once per T, so the reflection cost is paid on first use and the mapper arrays
            /// are then shared by all calls for that type. Only public properties are seen, and
            /// inherited attributes are ignored because IsDefined is called with inherit false.
            /// </summary>
            static ResponseToPropertyMapper()
            {
                var properties = typeof (T).GetProperties();
                // When a property carries several HttpHeaderAttribute instances, only the first
                // one's Name is used.
                s_HeaderMappers = properties.Where(p => p.IsDefined(typeof (HttpHeaderAttribute), false))
                                            .Select(p => new { Property = p, HeaderName = p.GetCustomAttributes(typeof (HttpHeaderAttribute), false).Cast<HttpHeaderAttribute>().First().Name})
                                            .Select(m => new HeaderMapper(m.Property, m.HeaderName))
                                            .ToArray();

                s_StatusMappers = properties.Where(p => p.IsDefined(typeof (HttpStatusAttribute), false))
                                            .Select(p => new StatusMapper(p))
                                            .ToArray();
            }

            public static void MapToProperties(T contract, HttpStatusCode status, HttpResponseHeaders headers)
            {
                // Status mappers run before header mappers; if one throws, properties already set
                // in this call keep their new values.
                foreach (var statusMapper in s_StatusMappers)
                {
                    statusMapper.MapToProperty(contract, status);
                }

                foreach (var headerMapper in s_HeaderMappers)
                {
                    headerMapper.MapToProperty(contract, headers);
                }
            }

            internal sealed class HeaderMapper
            {
                private readonly string m_HeaderName;
                private readonly PropertyInfo m_PropertyInfo;

                public HeaderMapper(PropertyInfo propertyInfo, string headerName)
                {
                    m_PropertyInfo = propertyInfo;
                    m_HeaderName = headerName;
                }

                public void MapToProperty(T contract, HttpResponseHeaders headers)
                {
                    string[] values;
                    // An absent header maps to an empty array rather than skipping the property,
                    // so the property is always overwritten, for example with null for string or 0
                    // for int.
                    if (headers.TryGetValues(m_HeaderName, out var headerValues))
                    {
                        values = headerValues.ToArray();
                    }
                    else
                    {
                        values = new string[] { };
                    }

                    m_PropertyInfo.SetValue(contract, GetValue(m_PropertyInfo.PropertyType, values));
                }

                /// <summary>
                /// Converts raw header values to the target type: string and collection types use
                /// all values, and every other type uses only the first one.
                /// </summary>
                internal static object GetValue(Type type, string[] values)
                {
                    if (type == typeof (string))
                    {
                        if (values.Length == 0)
                        {
                            return null;
                        }
                        // Several values are joined with commas, for example ["a", "b"] becomes
                        // "a,b"; no values gives null.
                        return string.Join(",", values);
                    }

                    if (type == typeof (string[]))
                    {
                        return values;
                    }

                    if (type == typeof (List<string>))
                    {
                        return values.ToList();
                    }

                    // first is null when the header is absent; TryParse then fails without a
                    // warning and the default of the type, such as 0, is returned.
                    var first = values.FirstOrDefault();

                    if (type == typeof (byte))
                    {
                        // A value that fails to parse, for example "abc", is logged and the
                        // property still gets 0, because TryParse leaves result at its default.
                        if (!byte.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as byte.", first);
                        }
                        return result;
                    }

                    if (type == typeof (short))
                    {
                        if (!short.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as short.", first);
                        }
                        return result;
                    }

                    if (type == typeof (ushort))
                    {
                        if (!ushort.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as ushort.", first);
                        }
                        return result;
                    }

                    if (type == typeof (int))
                    {
                        if (!int.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as int.", first);
                        }
                        return result;
                    }

                    if (type == typeof (uint))
                    {
                        if (!uint.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as uint.", first);
                        }
                        return result;
                    }

                    // float, double and decimal are parsed with the current culture's number
                    // format, so the accepted decimal separator depends on it.
                    if (type == typeof (float))
                    {
                        if (!float.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as float.", first);
                        }
                        return result;
                    }

                    if (type == typeof (double))
                    {
                        if (!double.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as double.", first);
                        }
                        return result;
                    }

                    if (type == typeof (decimal))
                    {
                        if (!decimal.TryParse(first, out var result) && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as decimal.", first);
                        }
                        return result;
                    }

                    if (type == typeof (bool))
                    {
                        var result = false;
                        // Values of length one or less yield false without a warning. Longer
                        // values are trimmed and recased, so " TRUE" becomes "True" before
                        // parsing; an unparsable value is logged and yields false.
                        if (first != null && first.Length > 1)
                        {
                            first = first.Trim().ToLowerInvariant();
                            first = first.Substring(0, 1).ToUpperInvariant() + first.Substring(1);
                            if (!bool.TryParse(first, out result))
                            {
                                s_Log.WarnFormat("GetValue: unable to parse '{0}' as bool.", first);
                            }
                        }
                        return result;
                    }

                    if (type == typeof (DateTime?))
                    {
                        // Only the RFC 1123 pattern used by HTTP date headers is accepted.
                        var parsed = DateTime.TryParseExact(first, "r", null, DateTimeStyles.None, out var result);
                        if (!parsed && first != null)
                        {
                            s_Log.WarnFormat("GetValue: unable to parse '{0}' as DateTime.", first);
                        }
                        // An absent header or a failed parse returns null.
                        return parsed ? result : (DateTime?)null;
                    }

                    // Reached for any other type, including int? or long; because no check happens
                    // at scan time, the exception is raised on every mapping call for that
                    // contract type.
                    throw new FatalBindingException($"HttpHeaderAttribute can only be applied to properties of type string, string[], List<string>, bool, or numeric types but was applied to type:{type}");
                }
            }

            internal sealed class StatusMapper
            {
                private readonly PropertyInfo m_PropertyInfo;

                public StatusMapper(PropertyInfo propertyInfo)
                {
                    m_PropertyInfo = propertyInfo;
                }

                public void MapToProperty(T contract, HttpStatusCode status)
                {
                    m_PropertyInfo.SetValue(contract, GetValue(m_PropertyInfo.PropertyType, status));
                }

                /// <summary>
                /// Numeric targets receive the integer code converted to the property type, for
                /// example NotFound becomes 404. HttpStatusCode targets receive the status
                /// unchanged, and string targets receive the enum name, such as "NotFound".
                /// </summary>
                internal static object GetValue(Type type, HttpStatusCode status)
                {
                    if (type == typeof (short)
                        || type == typeof (int)
                        || type == typeof (long)
                        || type == typeof (float)
                        || type == typeof (double)
                        || type == typeof (ushort)
                        || type == typeof (uint)
                        || type == typeof (ulong)
                        || type == typeof (decimal))
                    {
                        // Convert.ChangeType works from the int code, so a code outside the
                        // target's range, such as one above 32767 for short, throws
                        // OverflowException.
                        return Convert.ChangeType((int)status, type);
                    }

                    if (type == typeof (HttpStatusCode))
                    {
                        return status;
                    }

                    if (type == typeof (string))
                    {
                        return status.ToString();
                    }

                    // Any other property type, such as byte or long?, ends mapping for the
                    // contract with this exception.
                    throw new FatalBindingException($"HttpStatusAttribute can only be applied to properties of the numeric types, HttpStatusCode, or string but was applied to type:{type}");
                }
            }
        }
    }
}
