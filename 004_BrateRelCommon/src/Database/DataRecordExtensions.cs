/*
 * Reads typed values from an IDataRecord by column name and turns database nulls and provider
 * storage into .NET values. GetValue<TResult> sends DateTime, DateTime? and double to the
 * dedicated readers below. It reads every other type by ordinal and narrows 64-bit integers to
 * bool, int or ulong before the final cast. The millisecond and string-integer helpers build on
 * GetValue.
 */
using System;
using System.Data;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Database
{
    public static class DataRecordExtensions
    {
        public static TResult GetValue<TResult>(this IDataRecord record, string columnName)
        {
            Type tType = typeof(TResult);
            // These three types never reach the checks below, so a null column gives
            // default(DateTime), null or NaN.
            if (tType == typeof(DateTime))
            {
                return (TResult)(object)GetUtcDateTime(record, columnName);
            }
            if (tType == typeof(DateTime?))
            {
                return (TResult)(object)GetNullableUtcDateTime(record, columnName);
            }
            if (tType == typeof(double))
            {
                return (TResult)(object)GetDouble(record, columnName);
            }

            var iOrdinal = record.GetOrdinal(columnName);

            if (iOrdinal < 0)
            {
                throw new InvalidOperationException("The column:'" + columnName + "' does not exist in the supplied data record.");
            }

            if (record.IsDBNull(iOrdinal))
            {
                // For value types this is zero, e.g. GetValue<int> on NULL gives 0, while
                // GetValue<int?> gives null.
                return default(TResult);
            }

            object tRet;

            if (tType == typeof(Guid) || tType == typeof(Guid?))
            {
                // GetGuid leaves the conversion to the provider instead of unboxing the raw value
                // as a Guid.
                tRet = record.GetGuid(iOrdinal);
            }
            else
            {
                tRet = record.GetValue(iOrdinal);
            }

            // handle booleans
            if ((tType == typeof(bool) || tType == typeof(bool?)) && tRet is long)
            {
                // Any nonzero long becomes true, e.g. 1 or -1 → true and 0 → false.
                tRet = (long)tRet != 0;
            }
            // handle 32 bit only ints
            if ((tType == typeof(int) || tType == typeof(int?)) && tRet is long)
            {
                // In the default unchecked context only the low 32 bits are kept, e.g. 4294967297
                // becomes 1.
                tRet = (int)(long)tRet;

            }
            if (tType == typeof(ulong) && tRet is long)
            {
                // Reinterprets the bits, e.g. -1 becomes 18446744073709551615.
                tRet = (ulong)(long)tRet;
            }


            try
            {
                // Unboxing needs the exact type or its nullable form, e.g. a boxed int asked for
                // as long fails and is rethrown with the column name.
                return (TResult)tRet;
            }
            catch (InvalidCastException ex)
            {
                string message = "Unable to cast " + tRet.ToLogString() + " to " + typeof(TResult).FullName + " for column name:" + columnName;
                throw new InvalidCastException(message, ex);
            }
        }

        public static double GetDouble(this IDataRecord record, string columnName)
        {
            int iOrdinal = record.GetOrdinal(columnName);
            if (iOrdinal < 0 || record.IsDBNull(iOrdinal))
            {
                // NaN keeps a null apart from a stored 0.
                return double.NaN;
            }

            return (Double)record.GetValue(iOrdinal);


        }
        public static DateTime GetUtcDateTime(this IDataRecord record, string columnName)
        {
            int iOrdinal = record.GetOrdinal(columnName);
            if (iOrdinal < 0 || record.IsDBNull(iOrdinal))
            {
                return default(DateTime);
            }

            DateTime value = record.GetDateTime(iOrdinal);
            // The ticks are kept and only Kind is set to Utc, with no time-zone conversion.
            return new DateTime(value.Ticks, DateTimeKind.Utc);
        }

        public static DateTime? GetNullableUtcDateTime(this IDataRecord record, string columnName)
        {
            int iOrdinal = record.GetOrdinal(columnName);
            if (iOrdinal < 0 || record.IsDBNull(iOrdinal))
            {
                return null;
            }

            DateTime value = record.GetDateTime(iOrdinal);
            return new DateTime(value.Ticks, DateTimeKind.Utc);
        }

        public static long GetWatermark(this IDataRecord record, bool isBigEndian = true, string columnName = "Watermark")
        {
            int iOrdinal = record.GetOrdinal(columnName);
            if (iOrdinal < 0 || record.IsDBNull(iOrdinal))
            {
                return 0L;
            }

            var recordValue = record.GetValue(iOrdinal);
            if (recordValue is long l)
            {
                return l;
            }

            if (recordValue is ulong l2)
            {
                return (long)l2;
            }

            if (recordValue is byte[] a && a.Length == 8)
            {
                // Bytes are read as they are only on a little-endian machine with isBigEndian
                // false. Otherwise the returned array is reversed in place, e.g. 00 00 00 00 00 00
                // 00 2A gives 42.
                if (BitConverter.IsLittleEndian && !isBigEndian)
                {
                    return BitConverter.ToInt64(a, 0);
                }
                else
                {
                    Array.Reverse(a);
                    return BitConverter.ToInt64(a, 0);
                }
            }

            return Convert.ToInt64(recordValue);
        }

        public static TimeSpan GetTimeSpanFromMillisecondInteger([NotNull] this IDataRecord record, [NotNull] string columnName)
        {
            // Because GetValue<int> is used, NULL gives 0. Zero and negative values give
            // TimeSpan.Zero, e.g. 1500 → 1.5 s.
            var millis = record.GetValue<int>(columnName);
            if(millis > 0)
            {
                return TimeSpan.FromMilliseconds(millis);
            }

            return TimeSpan.Zero;
        }

        public static int GetIntegerFromString([NotNull] this IDataRecord record, string columnName)
        {
            var integerString = record.GetValue<string>(columnName);
            var success = int.TryParse(integerString, out int parsedInteger);
            // A null or non-numeric string, e.g. "12a", makes success false, which is passed to
            // Guard.IsTrue together with the text and the column.
            Guard.IsTrue(success, "Unable to parse:'{0}' to an integer. ColumnName:{1}", integerString, columnName);
            return parsedInteger;
        }

        /// <summary>
        /// null becomes DBNull.Value, and 7 becomes a boxed 7L.
        /// </summary>
        public static object GetTableValeParameterValue(this long? value)
        {
            if (value.HasValue)
                return value.Value;
            return DBNull.Value;
        }
    }

}
