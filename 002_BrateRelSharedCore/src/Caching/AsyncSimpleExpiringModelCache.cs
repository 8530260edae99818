using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// An async enabled Key-Value store where each item has a specified time for how long its valid. At maintenance or eviction they are removed.
    /// Items that are expired at retrieval time are denied.
    /// This is thread safe.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public sealed class AsyncSimpleExpiringModelCache<TKey, TModel> : IMaintenanceRequired
        where TModel : BaseModel, IExpiringModel
    {
        /// <summary>
        /// The constructor accepts lifetimes from 100 ms up to this value, which is 31,557,600,000
        /// ms.
        /// </summary>
        private const Double One_Year_In_Milliseconds = 365.25 * 24 * 60 * 60 * 1000;
        /// <summary>
        /// BaseSize and CacheItemSize are fixed per-cache and per-entry allowances added to the
        /// caller's size estimate.
        /// </summary>
        private const Int64  BaseSize                 = 40;
        private const Int64  CacheItemSize            = 32;

        private readonly ConcurrentDictionary<TKey, CacheItem>  m_KeyValueMap;
        private readonly Func<TKey, Task<TModel>> m_GetValueOnCacheMissFunction;
        private readonly TimeSpan               m_DefaultLifeOfObject;
        private readonly Func<TModel, Int64>?   m_SizeEstimationFunction;
        private          Func<TKey, TKey>       m_KeyCloneMethod;
        private          Boolean                m_IsFlyWeightEnabled;

        public AsyncSimpleExpiringModelCache(Func<TKey, Task<TModel>> getValueOnCacheMissFunction)
            : this(getValueOnCacheMissFunction, TimeSpan.FromMinutes(15)) { }

        public AsyncSimpleExpiringModelCache(Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                             TimeSpan                 defaultLifeOfObject)
            : this(getValueOnCacheMissFunction,
                   defaultLifeOfObject,
                   EqualityComparer<TKey>.Default,
                   null) { }

        public AsyncSimpleExpiringModelCache(Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                             Func<TModel, Int64>      sizeEstimationFunction) 
            : this(getValueOnCacheMissFunction, 
                 TimeSpan.FromMinutes(15), 
                 EqualityComparer<TKey>.Default, 
                 sizeEstimationFunction) { }

        public AsyncSimpleExpiringModelCache(Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                             IEqualityComparer<TKey>  keyComparer) 
            : this(getValueOnCacheMissFunction, 
                 TimeSpan.FromMinutes(15), 
                 keyComparer, 
                 null) { }

        private readonly Object m_Padlock = new Object();

        public AsyncSimpleExpiringModelCache(Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                             TimeSpan                 defaultLifeOfObject,
                                             [CanBeNull]
                                             IEqualityComparer<TKey>  keyComparer,
                                             [CanBeNull]
                                             Func<TModel, Int64>      sizeEstimationFunction)
        {
            Guard.IsNotNull(getValueOnCacheMissFunction);
            Guard.IsWithinInclusiveRange(defaultLifeOfObject.TotalMilliseconds, 100, One_Year_In_Milliseconds);
            keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
            Guard.IsNotNull(keyComparer);
            //Shoot you if you add something that extends IDisposable to the cache. You have to add special eviction handling to that scenario.
            if (typeof(IDisposable)
               .IsAssignableFrom(typeof(TModel)))
            {
                // Evicted or replaced models are simply dropped, so a disposable model would never
                // be disposed.
                throw new InvalidOperationException($"{nameof(TModel)} extends {nameof(IDisposable)} which is not allowed because this cache does not dispose of any items on eviction.");
            }  

            m_KeyValueMap            = new ConcurrentDictionary<TKey, CacheItem>(keyComparer);
            m_GetValueOnCacheMissFunction = getValueOnCacheMissFunction;
            m_DefaultLifeOfObject         = defaultLifeOfObject;
            m_SizeEstimationFunction      = sizeEstimationFunction;
            m_IsFlyWeightEnabled          = false;
        }

        /// <summary>
        /// Once this is set, a missing key is passed through keyCloneMethod and the clone is
        /// stored, so the cache never keeps the caller's key instance. A key that is already
        /// present is used as it was passed.
        /// </summary>
        public void EnableFlyWeightKeyUsage([NotNull] Func<TKey, TKey> keyCloneMethod)
        {
            Guard.IsNotNull(keyCloneMethod);
            m_KeyCloneMethod     = keyCloneMethod;
            m_IsFlyWeightEnabled = true;
        }

        public Boolean ContainsKey(TKey key) { return m_KeyValueMap.ContainsKey(key); }

        public Task<TModel> GetAsync(TKey key) { return GetHelperAsync(key, 0); }
        
        //We need recursion for this function. Make sure we don't become infinitly recursive.
        [ItemCanBeNull]
        private async Task<TModel> GetHelperAsync(TKey key, Int32 retryCount)
        {
            // This caps the reloads caused by models that report themselves expired. After 11
            // attempts the call returns default instead of looping forever.
            if (retryCount > 10)
            {
                return default(TModel);
            }

            CacheItem result;
            if (m_IsFlyWeightEnabled)
            { 
                if (!m_KeyValueMap.TryGetValue(key, out result))
                {
                    key    = m_KeyCloneMethod.Invoke(key);
                    // GetOrAdd may call GetItemOnMiss more than once under contention, but only
                    // one CacheItem is kept. The load itself is deferred by the Lazy, so losing
                    // items never run it.
                    result = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);
                }
            }
            else
            {
                result = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);
            }
            //if the value is expired, lets reload it.
            DateTime now = DateTime.UtcNow;
            if (now.Subtract(result.InsertTime) > m_DefaultLifeOfObject)
            {
                // The shared CacheItem is the lock, so concurrent callers swap in only one fresh
                // Lazy. The time check is repeated inside the lock so a reload done by another
                // thread is not replaced again.
                lock (result)
                {
                    //Since the .net team has stated that there is no guarantee they will run
                    //the delegate offered to ConcurrentDictionary we need to define our own lock
                    //and recheck the condition to make sure we didn't already update the object
                    //when we enter the lock
                    now = DateTime.UtcNow;
                    if (now.Subtract(result.InsertTime) > m_DefaultLifeOfObject)
                    {
                        // Replacing the Lazy starts a new load on first await. Callers already
                        // awaiting the old task still get the old result.
                        result.Value      = CreateLoadLazy(key);
                        result.InsertTime = DateTime.UtcNow;
                    }
                }
            }
            try
            {
                TModel model = await result.Value.Value;
                if (model == null)
                {
                    return default(TModel);
                }
                //Hey, despite my reguard for the future value you've expired
                //Lets just go get you a new one
                if (model.IsExpired)
                {
                    lock (result)
                    {
                        // The Lazy is swapped only if it has already run. If it has not, another
                        // thread has already replaced it and the next pass will load the new one.
                        if (result.Value
                                  .IsValueCreated)
                        {
                            result.Value      = CreateLoadLazy(key);
                            result.InsertTime = DateTime.UtcNow;
                        }
                    }
                    // The retry reads the replaced Lazy through the normal lookup path. retryCount
                    // bounds the recursion.
                    return await GetHelperAsync(key, retryCount + 1);
                }

                return model;
            }
            catch (Exception)
            {
                //On an exception we want to entirely remove the item as loading this item went poorly.
                //but we need to propagate that exception
                result.Value      = CreateLoadLazy(key);
                // A failed task is cached inside the Lazy and would fail every caller. Replacing
                // it with an unstarted Lazy lets the next call retry. Resetting InsertTime keeps
                // the entry from being treated as stale right away.
                result.InsertTime = DateTime.UtcNow;
                throw;
            }
        }

        /// <summary>
        /// ExecutionAndPublication makes concurrent readers share a single load call per Lazy.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private Lazy<Task<TModel>> CreateLoadLazy(TKey key) { return new Lazy<Task<TModel>>(() => m_GetValueOnCacheMissFunction(key), LazyThreadSafetyMode.ExecutionAndPublication); }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public void PerformMaintenance()
        {
            // m_Padlock only serialises maintenance runs. GetAsync does not take it, so entries
            // can be added or refreshed while this loop runs. ConcurrentDictionary allows that
            // during enumeration.
            lock (m_Padlock)
            {
                foreach (KeyValuePair<TKey,CacheItem> pair in m_KeyValueMap)
                {
                    DateTime now = DateTime.UtcNow;
                    //okay it's gone past long enough and their options are expired lets just evict and not worry about it
                    if (now.Subtract(pair.Value.InsertTime) > m_DefaultLifeOfObject)
                    {
                        m_KeyValueMap.TryRemove(pair.Key, out _);
                    }
                    //its not been long enough since the last add but lets make sure it isn't expired.
                    else
                    {
                        //If its expired lets just remove it.
                        if (pair.Value
                               .Value.IsValueCreated)
                        {
                            Task<TModel> tmpTask = pair.Value.Value.Value;
                            // Only finished tasks are examined, so maintenance never blocks on or
                            // triggers a pending load.
                            if (tmpTask.IsCompleted)
                            {
                                TModel model = tmpTask.Result;
                                if (model == null || model.IsExpired)
                                {
                                    m_KeyValueMap.TryRemove(pair.Key, out _);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public Int32 Count { get { return m_KeyValueMap.Count; } }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public Int64? Size
        {
            get
            {
                if(m_SizeEstimationFunction == null)
                {
                    return null;
                }
                Int64 retSize = BaseSize;
                // Only completed loads are counted. Pending or unstarted entries add nothing, not
                // even CacheItemSize. For example, two loaded items estimated at 100 each give 40
                // + 2 × (32 + 100) = 304.
                foreach(CacheItem ci in m_KeyValueMap.Values)
                {
                    if(ci.Value.IsValueCreated && ci.Value.Value != null)
                    {
                        Task<TModel> task = ci.Value.Value;
                        if(task.IsCompleted)
                        {
                            retSize += CacheItemSize + m_SizeEstimationFunction.Invoke(task.Result);
                        }
                    }
                }
                
                return retSize;
            }
        }

        public void Clear() { m_KeyValueMap.Clear(); }

        /// <summary>
        /// This Lazy uses the default mode, which is ExecutionAndPublication for this constructor,
        /// so the load runs once per CacheItem.
        /// </summary>
        private CacheItem GetItemOnMiss(TKey key) 
        {
            return new CacheItem()
                   {
                       Value = new Lazy<Task<TModel>>(() => m_GetValueOnCacheMissFunction(key)),
                        InsertTime = DateTime.UtcNow
                   };
        }

        private class CacheItem : BaseModel
        {
            public Lazy<Task<TModel>>  Value { get; set; }
            public DateTime            InsertTime { get; set; }
        }
    }
}
