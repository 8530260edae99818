/*
 * Process-wide registry of named SemaphoreSlim instances, each created with one slot and a maximum
 * of one. Callers sharing a name therefore share a mutual-exclusion gate. Names are compared
 * ordinally, so they are case-sensitive. PerformShutDown disposes every semaphore and empties the
 * map, and a later request for a name creates a fresh semaphore.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading;

public sealed class SemaphoreSlimFactory : ISemaphoreSlimFactory, IShutdownRequired
{
    #region Singleton
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(SemaphoreSlimFactory));
    private static readonly SemaphoreSlimFactory s_Instance = new();
    public static SemaphoreSlimFactory Instance { get; } = s_Instance;
    #endregion
    private readonly IDictionary<string, SemaphoreSlim> m_SemaphoreSlimMap;

    #region Constructors
    private SemaphoreSlimFactory()
    {
        m_SemaphoreSlimMap = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.Ordinal);
    }
    #endregion

    #region ISemaphoreSlimFactory Methods
    /// <summary>
    /// Uses double-checked creation. The unlocked lookup serves the common case, and the lookup
    /// repeated under the lock stops two threads that both missed from creating different
    /// semaphores for one name.
    /// </summary>
    public SemaphoreSlim GetSemaphoreSlim(string uniqueName)
    {
        s_Log.DebugFormat("GetSemaphoreSlim(string uniqueName={0}) method entry.", uniqueName);
        Guard.IsNotNullOrWhiteSpace(uniqueName);

        SemaphoreSlim? returnValue = m_SemaphoreSlimMap.TryGetValueOrDefault(uniqueName);

        if (returnValue is null)
        {
            lock (m_SemaphoreSlimMap)
            {
                returnValue = m_SemaphoreSlimMap.TryGetValueOrDefault(uniqueName);

                if (returnValue is null)
                {
                    returnValue = new(1, 1);
                    m_SemaphoreSlimMap[uniqueName] = returnValue;
                }
            }
        }

        return returnValue;
    }

    public Task<IDisposable> GetSemaphoreSlimLockAsync(string uniqueName)
        => GetSemaphoreSlimLockAsync(uniqueName, CancellationToken.None);

    /// <summary>
    /// Returns a disposable from WriteLock.EnterWriteLockAsync on the named semaphore; dispose it
    /// to leave the gate.
    /// </summary>
    public async Task<IDisposable> GetSemaphoreSlimLockAsync(string uniqueName, CancellationToken cancellationToken)
        => await WriteLock.EnterWriteLockAsync(GetSemaphoreSlim(uniqueName), cancellationToken);
    #endregion

    #region IShutdownRequired Methods
    public void PerformShutDown()
    {
        // Taking the same lock as creation keeps a new semaphore from being added while the map is
        // disposed and cleared.
        lock (m_SemaphoreSlimMap)
        {
            if (m_SemaphoreSlimMap.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<string, SemaphoreSlim> pair in m_SemaphoreSlimMap)
            {
                s_Log.SafeDispose(pair.Value, pair.Key);
            }

            m_SemaphoreSlimMap.Clear();
        }
    }
    #endregion
}
