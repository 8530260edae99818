using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Threading
{
    /// <summary>
        /// Responsible for managing a cache of semaphore slims that have no past or future corresponding managed storage. This class is meant to be used as a supporting role to ensure thread safety 
        /// around external resources such as managed CosmosDb instances.  Internally this class will self monitor for inactive cache entries and discard them.
        /// </summary>
        public class TransientSemaphoreSlimFactory : BaseModel, ITransientSemaphoreSlimFactory, IShutdownRequired, IMaintenanceRequired
        {
            private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(TransientSemaphoreSlimFactory));

            /// <summary>
            /// The keys are compared ordinally, so identifiers that differ only in case or culture
            /// get separate semaphores.
            /// </summary>
            private readonly IDictionary<string, SemaphoreSlimCacheData> m_StorageNameToSemaphoreSlimMap;

            /// <summary>
            /// Initializes a new instance.
            /// </summary>
            public TransientSemaphoreSlimFactory()
            {
                //The value in this mapping should never be null - see our cache data object:
                // ReSharper disable once AssignNullToNotNullAttribute
                m_StorageNameToSemaphoreSlimMap = new Dictionary<string, SemaphoreSlimCacheData>(StringComparer.Ordinal);
            }

            /// <summary>
            /// Gets a semaphore slim that can be used to maintain thread safe behavior for synchronizing a given <paramref name="identifier"/>. 
            /// The returned object is only guaranteed to exist if its acquired(will not be disposed while awaiting) and only guaranteed to be non null as long as it is
            /// being used by the caller at the time.
            /// </summary>
            /// <param name="identifier">The identity of the target synchronized operation to lock around.</param>
            /// <returns>A semaphore slim instance or null if our factory is shutting down while the call was made.</returns>
            [NotNull]
            public SemaphoreSlim GetSemaphoreSlim([NotNull] string identifier)
            {
                s_Log.DebugFormat("GetSemaphoreSlim(string identifier={0}) method entry.", identifier);
                Guard.IsNotNullOrWhiteSpace(identifier, nameof(identifier));
                SemaphoreSlim toRet;
                // Every access to the map, to Count and to LastReadDate is made under this one
                // lock. That is what keeps lookup, creation and cleanup from racing with each
                // other.
                lock (m_StorageNameToSemaphoreSlimMap)
                {
                    if (m_StorageNameToSemaphoreSlimMap.TryGetValue(identifier, out var cachedData))
                    {
                        //Update the last read date for our maintenance code:
                        cachedData.LastReadDate = DateTime.UtcNow;
                    }
                    else
                    {
                        //Create the needed cache data entry on demand.  We'll only return these after locking and so no one should be racing against us to the empty spot:
                        cachedData = new SemaphoreSlimCacheData();
                        // A missing identifier gets a new entry. Repeated calls with the same
                        // identifier return the same semaphore until maintenance or shutdown
                        // removes it.
                        m_StorageNameToSemaphoreSlimMap[identifier] = cachedData;
                    }

                    // The semaphore is read inside the lock. After the lock is released,
                    // maintenance may still dispose it once it has been idle for over an hour.
                    toRet = cachedData.SemaphoreSlim;

                    //Update our diagnostic count:
                    Count = m_StorageNameToSemaphoreSlimMap.Count;
                }

                s_Log.DebugFormat("GetSemaphoreSlim method exit.");
                return toRet;
            }

            /// <summary>
            /// Gets an indicator for how many portable storage engines are currently stored internally by this instance.
            /// </summary>
            public int Count { get; private set; }

            /// <summary>
            /// @see <see cref="IShutdownRequired.PerformShutDown"/>
            /// </summary>
            public void PerformShutDown()
            {
                s_Log.DebugFormat("PerformShutDown() method entry.");
                lock (m_StorageNameToSemaphoreSlimMap)
                {
                    foreach (var kvp in m_StorageNameToSemaphoreSlimMap)
                    {
                        var storageName = kvp.Key;
                        var data = kvp.Value;

                        // Every cached semaphore is disposed, so callers still holding one must
                        // not use it after shutdown.
                        SafeDispose(data.SemaphoreSlim, storageName);
                    }

                    // After the map is cleared, a later GetSemaphoreSlim call creates fresh
                    // entries.
                    m_StorageNameToSemaphoreSlimMap.Clear();
                    Count = 0;
                }

                s_Log.DebugFormat("PerformShutDown() method exit.");
            }

            /// <summary>
            /// Performs operations related to garbage cleanup and any other important maintenance operations repeatedly until this object is disposed.
            /// </summary>
            public void PerformMaintenance()
            {
                s_Log.DebugFormat("PerformMaintenance() method entry.");

                lock (m_StorageNameToSemaphoreSlimMap)
                {
                    if (m_StorageNameToSemaphoreSlimMap.Count > 0)
                    {
                        var removalQueue = new List<string>(m_StorageNameToSemaphoreSlimMap.Count);
                        foreach (var kvp in m_StorageNameToSemaphoreSlimMap)
                        {
                            var storageName = kvp.Key;
                            var data = kvp.Value;

                            // Entries not read for more than one hour are evicted. For example, an
                            // entry last read 61 minutes ago is removed, and one read 59 minutes
                            // ago is kept.
                            if (DateTime.UtcNow.Subtract(data.LastReadDate).TotalHours > 1)
                            {
                                removalQueue.Add(storageName);
                                SafeDispose(data.SemaphoreSlim, storageName);
                            }
                        }

                        // Keys are removed after the loop because changing a Dictionary while
                        // enumerating it throws.
                        removalQueue.ForEach(k => m_StorageNameToSemaphoreSlimMap.Remove(k));
                    }

                    //Update our diagnostic count:
                    Count = m_StorageNameToSemaphoreSlimMap.Count;
                }

                s_Log.DebugFormat("PerformMaintenance() method exit.");
            }

            /// <summary>
            /// An estimated (and inaccurate) interpretation of how large this object in memory.
            /// </summary>
            /// <remarks>
            /// It is generally recommended over diagnostics to call the <see cref="PerformMaintenance"/> method on this object periodically so that it will shrink as needed.
            /// </remarks>
            // ReSharper disable once PossibleInvalidOperationException
            public long? Size => Count * SemaphoreSlimCacheData.SemaphoreSlimApproxSize;

            /// <summary>
            /// Disposal goes through DisposableHelper with this class's logger.
            /// </summary>
            private static void SafeDispose([CanBeNull] IDisposable toDispose, [NotNull] string name)
            {
                DisposableHelper.SafeDispose(s_Log, toDispose, name);
            }

            /// <summary>
            /// Holds a cached semaphore slim together with the last time it was accessed.
            /// </summary>
            private class SemaphoreSlimCacheData : BaseModel
            {
                public SemaphoreSlimCacheData()
                {
                    //Calling semaphore.Dispose seems to be hanging for several seconds if it was ever used, perhaps we should just let long running semaphore slims be cleaned up
                    //by the garbage collector once they no longer have anything keeping them alive.  We don't have to worry about thread safety in disposal since we lock over the object
                    //while doing anything with it:
                    SemaphoreSlim = new SemaphoreSlim(1, 1);
                    // A new entry counts as freshly read, so it survives at least an hour of
                    // maintenance passes.
                    LastReadDate = DateTime.UtcNow;
                }

                /// <summary>
                /// This is a roughly what a semaphore slim's objectsize is in bytes when used a lot (such as 128).
                /// </summary>
                public const int SemaphoreSlimApproxSize = 128;

                /// <summary>
                /// The semaphore slim that has been used in a maintained cache to provide access control over a given external resource name.
                /// </summary>
                [JsonIgnore]
                [NotNull]
                public SemaphoreSlim SemaphoreSlim { get; }

                /// <summary>
                /// The last UTC opportunity that this semaphore slim has been read or otherwise accessed.
                /// </summary>
                public DateTime LastReadDate { get; set; }
            }
        }
}
