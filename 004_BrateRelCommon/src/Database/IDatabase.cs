/*
 * Joins parameter handling and the enterprise flag with command creation and synchronous or
 * cancellable asynchronous execution. Commands made by the two factory methods can be passed to
 * the Execute members.
 */
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Database
{
    public interface IDatabase : IDatabaseAdapter, IEnterpriseDatabase
    {
        IDbCommand GetSqlStringCommand([NotNull] string commandText);

        IDbCommand GetStoredProcedureCommand([NotNull] string storedProcedureName);

        int ExecuteNonQuery(IDbCommand cmd);

        Task<int> ExecuteNonQueryAsync(IDbCommand cmd, CancellationToken cancellationToken);

        IDataReader ExecuteReader(IDbCommand cmd);

        Task<IDataReader> ExecuteReaderAsync(IDbCommand cmd, CancellationToken cancellationToken);

        /// <summary>
        /// These overloads take raw command text in place of a prepared command.
        /// </summary>
        IDataReader ExecuteReader(string commandText);

        Task<IDataReader> ExecuteReaderAsync(string commandText, CancellationToken cancellationToken);

        TValue ExecuteScalar<TValue>(string commandText);

        Task<TValue> ExecuteScalarAsync<TValue>(string commandText, CancellationToken cancellationToken);

        Task<TValue> ExecuteScalarAsync<TValue>(IDbCommand cmd, CancellationToken cancellationToken);

    }
}
