using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// An async enabled Key-Value store where each item has a specified max time outside of its timeout period.
    /// After that time the item will be evicted from the cache at next use. This class works in-conjuction with
    /// the maintenance service to maintain the cache size. This is thread safe.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public sealed class AsyncSimpleModelCache<TKey, TModel> : IMaintenanceRequired
        where TModel : BaseModel
    {
        private const Double One_Year_In_Milliseconds = 365.25 * 24 * 60 * 60 * 1000;
        private const Int64  BaseSize                 = 40;
        private const Int64  CacheItemSize            = 32;

        private readonly ConcurrentDictionary<TKey, CacheItem>  m_KeyValueMap;
        private readonly Func<TKey, Task<TModel>> m_GetValueOnCacheMissFunction;
        private readonly TimeSpan               m_DefaultLifeOfObject;
        private readonly Func<TModel, Int64>?      m_SizeEstimationFunction;

        /// <summary>
        /// If true whenever something goes to get an item that is present
        /// in the cache region containing said item will be reset so that it
        /// is not eligible to be removed until the next maintenance event
        /// after the specified timespan has elapsed.
        /// 
        /// This can be used to make the cache into a super cache and will
        /// guarantee that all items are present in the cache during times
        /// of continuous membership. This obviously should not be used
        /// when the maximum size of the cache is extremely important for security
        /// or memory management reasons.
        /// </summary>
        public Boolean ResetTimeoutOnItemAccess { get; set; }

        /// <summary>
        /// The default lifetime here is 15 seconds, while the expiring cache uses 15 minutes.
        /// </summary>
        public AsyncSimpleModelCache([NotNull]
                                     Func<TKey, Task<TModel>> getValueOnCacheMissFunction) 
            : this(getValueOnCacheMissFunction, 
                 TimeSpan.FromSeconds(15)) { }

        public AsyncSimpleModelCache([NotNull]
                                     Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                     TimeSpan                 defaultLifeOfObject)
            : this(getValueOnCacheMissFunction, 
                 defaultLifeOfObject, 
                 EqualityComparer<TKey>.Default,
                 null) { }

        public AsyncSimpleModelCache([NotNull]
                                     Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                     [CanBeNull]
                                     IEqualityComparer<TKey>  keyComparer) 
            : this(getValueOnCacheMissFunction, 
                 TimeSpan.FromSeconds(15), 
                 keyComparer,
                 null) { }

        private readonly Object m_Padlock = new Object();

        public AsyncSimpleModelCache([NotNull]
                                     Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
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
            if(typeof(IDisposable).IsAssignableFrom(typeof(TModel)))
            {
                throw new InvalidOperationException($"{nameof(TModel)} extends {nameof(IDisposable)} which is not allowed because this cache does not dispose of any items on eviction.");
            }   

            m_KeyValueMap            = new ConcurrentDictionary<TKey, CacheItem>(keyComparer);
            m_GetValueOnCacheMissFunction = getValueOnCacheMissFunction;
            m_DefaultLifeOfObject         = defaultLifeOfObject;
            m_SizeEstimationFunction      = sizeEstimationFunction;
            ResetTimeoutOnItemAccess = false;
        }

        public Task<TModel> GetAsync(TKey key) 
        {
            // An entry that maintenance removes is simply recreated and reloaded on next access.
            CacheItem ci = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);
            //If you reset on item access the purpose of TimeoutMS for this cache is being kind of violated.
            //It becomes an eventual removeal timeout and memory does become a larger concern. At the same time
            //the minimum event delay becomes the TimeoutMS
            if (ResetTimeoutOnItemAccess)
            {
                // In this mode the value is never reloaded on access. It is only evicted by
                // maintenance after the lifetime passes with no access. A failed load stays cached
                // until then.
                ci.InsertTime = DateTime.UtcNow;
            }
            //if the value is expired, lets reload it.
            else
            {
                TimeSpan lifeOfValue = m_DefaultLifeOfObject;
                //lock around this to ensure threadsafety
                if (DateTime.UtcNow.Subtract(ci.InsertTime) > lifeOfValue)
                {
                    // The lock makes only one thread replace the Lazy. The repeated check skips
                    // the replacement if another thread has already done it.
                    lock (ci)
                    {
                        //Since the .net team has stated that there is no guarantee they will run
                        //the delegate offered to ConcurrentDictionary we need to define our own lock
                        //and recheck the condition to make sure we didn't already update the object
                        //when we enter the lock
                        if (DateTime.UtcNow.Subtract(ci.InsertTime) > lifeOfValue)
                        {
                            // Failures are not reset here. A faulted task is returned to every
                            // caller until the lifetime passes or RemoveItem is called.
                            ci.Value = new Lazy<Task<TModel>>(() => m_GetValueOnCacheMissFunction(key));
                            ci.InsertTime = DateTime.UtcNow;
                        }
                    }
                }
            }
            return ci.Value.Value;
        }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public void PerformMaintenance()
        {
            TimeSpan lifeOfValue = m_DefaultLifeOfObject;
            lock (m_Padlock)
            { 
                // now is taken once for the whole sweep. An entry refreshed during the loop has a
                // later InsertTime and is therefore kept.
                DateTime now = DateTime.UtcNow;
                foreach (KeyValuePair<TKey,CacheItem> pair in m_KeyValueMap)
                {
                    if (now.Subtract(pair.Value.InsertTime) > lifeOfValue)
                    {
                        m_KeyValueMap.TryRemove(pair.Key, out _);
                    }
                }
            }
        }

        /// <summary>
        /// Used to immediately remove a cached item.
        /// </summary>
        /// <param name="key"></param>
        public void RemoveItem(TKey key) { m_KeyValueMap.TryRemove(key, out _); }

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
                // Only entries whose load has completed are counted. For example, one loaded item
                // estimated at 50 gives 40 + 32 + 50 = 122.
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
            public Lazy<Task<TModel>> Value { get; set; }
            public DateTime                   InsertTime { get; set; }
        }
    }
}
