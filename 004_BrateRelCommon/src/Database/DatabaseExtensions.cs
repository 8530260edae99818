/*
 * Convenience overloads over IDatabase and IDatabaseAdapter. They build a command from SQL text or
 * a stored procedure name, dispose it in a using block, and forward to the core execute methods.
 * Where the caller gives no token, they supply CancellationToken.None. The text-based overloads
 * check their arguments with Guard before creating a command. One adapter helper turns an optional
 * elapsed time into a whole-millisecond Int32 parameter.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using NotNullAttribute = BrateRel.Shared.Core.Attributes.NotNullAttribute;

namespace BrateRel.Common.Database
{
    [SuppressMessage("ReSharper", "StyleCop.SA1601")]
    public static class DatabaseExtensions
    {
        /// <summary>
        /// This alias only forwards to GetStoredProcedureCommand. Nothing here disposes the
        /// returned command, so the caller must.
        /// </summary>
        public static IDbCommand GetStoredProcCommand([NotNull] this IDatabase database, [NotNull] string storedProcedureName)
            => database.GetStoredProcedureCommand(storedProcedureName);

        //NOTE: do not make this an extension on IDbCommand because the bindByPosition value must be set to TRUE
        public static int ExecuteNonQuery([NotNull] this IDatabase database, [NotNull] string commandText)
        {
            {
                Guard.IsNotNull(database, nameof(database));
                Guard.IsNotNullOrWhiteSpace(commandText, nameof(commandText));
            }

            using (IDbCommand cmd = database.GetSqlStringCommand(commandText))
            {
                return database.ExecuteNonQuery(cmd);
            }
        }

        public static Task ExecuteNonQueryStoredProcedureAsync([NotNull] this IDatabase database, [NotNull] string storedProcedureName)
            => ExecuteNonQueryStoredProcedureAsync(database, storedProcedureName, CancellationToken.None);

        public static async Task ExecuteNonQueryStoredProcedureAsync([NotNull] this IDatabase database, [NotNull] string storedProcedureName, CancellationToken cancellationToken)
        {
            Guard.IsNotNullOrWhiteSpace(storedProcedureName, nameof(storedProcedureName));

            using (IDbCommand cmd = database.GetStoredProcedureCommand(storedProcedureName))
            {
                // The await sits inside the using block, so the command is disposed only after
                // execution completes. Returning the task directly would dispose the command while
                // it could still be running.
                await database.ExecuteNonQueryAsync(cmd, cancellationToken);
            }
        }

        //NOTE: do not make this an extension on IDbCommand because the bindByPosition value must be set to TRUE
        public static async Task<int> ExecuteNonQueryAsync([NotNull] this IDatabase database, [NotNull] string commandText)
        {
            {
                Guard.IsNotNull(database, nameof(database));
                Guard.IsNotNullOrWhiteSpace(commandText, nameof(commandText));
            }

            using (IDbCommand cmd = database.GetSqlStringCommand(commandText))
            {
                // Goes through the IDbCommand overload below, which adds CancellationToken.None.
                // Awaiting here keeps the command alive until that call finishes.
                return await ExecuteNonQueryAsync(database, cmd);
            }
        }

        public static Task<int> ExecuteNonQueryAsync([NotNull] this IDatabase database, [NotNull] IDbCommand cmd)
        {
            Guard.IsNotNull(database, nameof(database));

            return database.ExecuteNonQueryAsync(cmd, CancellationToken.None);
        }

        /// <summary>
        /// This overload has no using block: the command passed in and the reader returned both
        /// stay with the caller to dispose.
        /// </summary>
        public static Task<IDataReader> ExecuteReaderAsync([NotNull]this IDatabase database, [NotNull] IDbCommand cmd)
        {
            Guard.IsNotNull(database, nameof(database));

            return database.ExecuteReaderAsync(cmd, CancellationToken.None);
        }

        public static Task<IDataReader> ExecuteReaderAsync([NotNull]this IDatabase database, [NotNull] string commandText)
        {
            Guard.IsNotNull(database, nameof(database));

            return database.ExecuteReaderAsync(commandText, CancellationToken.None);
        }

        public static void AddNullElapsedMillisecondInteger([NotNull] this IDatabaseAdapter database, [NotNull] DbCommand cmd, [NotNull] string columnName, TimeSpan? elapsedTime)
        {
            //Note: We don't want to customize this to use ticks, or ms etc becuase this should be generic, and no other database supports 
            //anything more exact than milliseconds.  SQL only supports milliseconds on down numerically, while oracle also allows nanoseconds (on down).
            double elapsedMilliseconds = elapsedTime?.TotalMilliseconds ?? 0;
            //Round to milliseconds
            if (!elapsedMilliseconds.IsInfinityOrNaN() && elapsedMilliseconds > 0)
            {
                // The int cast truncates toward zero rather than rounding. For example, 1500.7 ms
                // is stored as 1500, and 0.4 ms passes the > 0 check but is stored as 0.
                database.AddInParameter(cmd, columnName, DbType.Int32, (int)elapsedMilliseconds);
            }
            else
            {
                database.AddInParameter(cmd, columnName, DbType.Int32, DBNull.Value);
            }
        }

        /// <summary>
        /// Generic scalar read that forwards to the overload taking a token, passing
        /// CancellationToken.None.
        /// </summary>
        public static Task<TValue> ExecuteScalarAsync<TValue>([NotNull] this IDatabase database, IDbCommand cmd) => database.ExecuteScalarAsync<TValue>(cmd, CancellationToken.None);
    }
}
