/*
 * Typed helpers that add input parameters to a command through IDatabaseAdapter.AddInParameter,
 * each choosing a DbType and deciding when to send DBNull instead of the value. Nullable overloads
 * send DBNull when the value is missing. Several also treat a sentinel as missing: blank strings,
 * Guid.Empty, DateTime.MinValue and NaN. The unsigned long and date helpers branch on
 * IsEnterpriseDatabase, passing native values to one kind of database and converted ones to the
 * other. No helper checks the command or the name; both go to AddInParameter as given.
 */
using System;
using System.Data;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Database
{
    public static class DatabaseAdapterExtensions
    {
        //MONO uses an odd datetime format.  Best solution is to do the formatting ourselves.
        //here are some examples and I've failed to mimic internal mono formatting:
        //"1/1/0001 12:00:00 AM" 
        //"8/12/2016 12:00:00 AM"
        //"1/30/2017 9:32:30 AM"
        //"2017-03-30 08:59:43.8094116"
        private const string MONO_DATETIME_FORMAT = "yyyy-MM-dd HH\\:mm\\:ss.FFFFFFF";

        public static void AddBooleanParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, bool value)
        {
            database.AddInParameter(cmd, name, DbType.Boolean, value);
        }

        public static void AddNullBooleanParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, bool? value)
        {
            if (value.HasValue)
            {
                database.AddInParameter(cmd, name, DbType.Boolean, value.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Boolean, DBNull.Value);
            }
        }

        public static void AddIntParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, int value)
        {
            database.AddInParameter(cmd, name, DbType.Int32, value);
        }

        public static void AddNullIntParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, int? value = null)
        {
            if (value.HasValue)
            {
                database.AddInParameter(cmd, name, DbType.Int32, value.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Int32, DBNull.Value);
            }
        }

        public static void AddLongParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, long value)
        {
            database.AddInParameter(cmd, name, DbType.Int64, value);
        }

        public static void AddNullLongParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, long? value)
        {
            if (value.HasValue)
            {
                database.AddInParameter(cmd, name, DbType.Int64, value.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Int64, DBNull.Value);
            }
        }

        public static void AddUnsignedLongParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, ulong value)
        {
            if (database.IsEnterpriseDatabase)
            {
                //Note: Since the microsoft db enum does not support long we must cast to long and hope for the beste
                database.AddInParameter(cmd, name, DbType.Int64, (long)value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.UInt64, value);
            }
        }

        public static void AddStringParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, String value)
        {
            // Empty and whitespace-only strings, not just null, become DBNull, so this helper
            // never sends an empty string. Non-blank values go through untrimmed, e.g. " a " keeps
            // its spaces.
            if (String.IsNullOrWhiteSpace(value))
            {
                database.AddInParameter(cmd, name, DbType.String, DBNull.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.String, value);
            }
        }

        public static void AddNullGuidParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, Guid? value)
        {
            // Guid.Empty is treated like null here, whereas AddGuidParameter below passes
            // Guid.Empty through as a real value.
            if (value.HasValue && !value.Value.Equals(Guid.Empty))
            {
                database.AddInParameter(cmd, name, DbType.Guid, value.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Guid, DBNull.Value);
            }
        }

        public static void AddGuidParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, Guid value)
        {
            database.AddInParameter(cmd, name, DbType.Guid, value);
        }

        public static void AddDateTimeParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, DateTime? value)
        {
            // DateTime.MinValue counts as no date, so a default(DateTime) from an unset field is
            // written as NULL rather than as year 1.
            if (value.HasValue && value.Value != DateTime.MinValue)
            {
                if (database.IsEnterpriseDatabase)
                {
                    database.AddInParameter(cmd, name, DbType.DateTime, value.Value);
                }
                else
                {
                    // For non-enterprise databases the object handed to AddInParameter is a string
                    // in MONO_DATETIME_FORMAT, even though the parameter is still tagged
                    // DbType.DateTime.
                    database.AddInParameter(cmd, name, DbType.DateTime, value.Value.ToString(MONO_DATETIME_FORMAT));
                }
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.DateTime, DBNull.Value);
            }
        }

        /// <summary>
        /// Follows the same null, MinValue and database branching as AddDateTimeParameter, but tags
        /// the parameter DbType.DateTime2. In ADO.NET that type covers a wider date range and finer
        /// fractional precision than DbType.DateTime.
        /// </summary>
        public static void AddExtendedDateTimeParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, DateTime? value)
        {
            if (value.HasValue && value.Value != DateTime.MinValue)
            {
                if (database.IsEnterpriseDatabase)
                {
                    database.AddInParameter(cmd, name, DbType.DateTime2, value.Value);
                }
                else
                {
                    database.AddInParameter(cmd, name, DbType.DateTime2, value.Value.ToString(MONO_DATETIME_FORMAT));
                }
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.DateTime2, DBNull.Value);
            }
        }

        public static void AddDoubleParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, double value)
        {
            // Only NaN maps to DBNull; positive and negative infinity are not checked and are
            // passed on as values.
            if (double.IsNaN(value))
            {
                database.AddInParameter(cmd, name, DbType.Double, DBNull.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Double, value);
            }
        }

        public static void AddNullDoubleParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, double? value)
        {
            // A missing value and NaN both become DBNull, so the stored column cannot tell them
            // apart.
            if (value.HasValue && !double.IsNaN(value.Value))
            {
                database.AddInParameter(cmd, name, DbType.Double, value.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Double, DBNull.Value);
            }
        }

        public static void AddByteParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, byte value)
        {
            database.AddInParameter(cmd, name, DbType.Byte, value);
        }

        public static void AddByteArrayParameter([NotNull] this IDatabaseAdapter database, IDbCommand cmd, String name, byte[] array)
        {
            // A null array becomes DBNull, while an empty array is not null and is passed as a
            // zero-length binary value.
            if (array == null)
            {
                database.AddInParameter(cmd, name, DbType.Binary, DBNull.Value);
            }
            else
            {
                database.AddInParameter(cmd, name, DbType.Binary, array);
            }
        }
    }
}
