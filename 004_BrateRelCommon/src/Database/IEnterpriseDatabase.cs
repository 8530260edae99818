/*
 * Exposes one flag saying whether the database counts as enterprise.
 */
namespace BrateRel.Common.Database
{
    public interface IEnterpriseDatabase
    {
        bool IsEnterpriseDatabase { get; }
    }
}
