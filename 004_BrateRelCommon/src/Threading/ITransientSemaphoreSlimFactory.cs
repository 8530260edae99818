/*
 * Returns a SemaphoreSlim for each string identifier and also implements the shutdown and
 * maintenance interfaces.
 */
using System.Threading;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Threading
{
    public interface ITransientSemaphoreSlimFactory : IShutdownRequired , IMaintenanceRequired
    {
        SemaphoreSlim GetSemaphoreSlim([NotNull] string identifier);
    }
}
