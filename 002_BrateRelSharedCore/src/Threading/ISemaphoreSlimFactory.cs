/*
 * Looks up a SemaphoreSlim by a unique name, or takes its lock asynchronously as an IDisposable,
 * with an optional CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading;

public interface ISemaphoreSlimFactory
{
    SemaphoreSlim GetSemaphoreSlim(string uniqueName);
    Task<IDisposable> GetSemaphoreSlimLockAsync(string uniqueName);
    Task<IDisposable> GetSemaphoreSlimLockAsync(string uniqueName, CancellationToken cancellationToken);
}
