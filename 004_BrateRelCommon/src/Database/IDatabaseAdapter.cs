/*
 * Adds typed input parameters to an existing command, on top of IEnterpriseDatabase.
 */
using System.Data;

namespace BrateRel.Common.Database
{
    public interface IDatabaseAdapter : IEnterpriseDatabase
    {
        void AddInParameter(IDbCommand cmd, string parameterName, DbType dbType, object value);
    }
}
