using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// An async enabled Key-Value store where each item is there forever and is simply asynchronously loaded
    /// the first time its requested and never removed. It A thread safe asynchronous key-value store
    /// for an IModel that is meant to stay in the cache for ever once its been retrieved.
    /// 
    /// It is useful where the memory cost of doing the thing is not a consideration, the size of the models are known to be low
    /// and the cachability of the item should be kept forever. Some examples might be creating a Transform from a byte[] or time
    /// zone converter from a time zone name.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public sealed class AsyncSimpleModelConstantCache<TKey, TModel> 
        : IMaintenanceRequired
        where TModel : BaseModel
    {
        private const Int64 BaseSize      = 24;
        private const Int64 CacheItemSize = 16;

        private readonly ConcurrentDictionary<TKey, CacheItem>  m_KeyValueMap;
        private readonly Func<TKey, Task<TModel>> m_GetValueOnCacheMissFunction;
        private readonly Func<TModel, Int64>?      m_SizeEstimationFunction;
        private          Func<TKey, TKey>     m_KeyCloneMethod;
        private          Boolean              m_IsFlyWeightEnabled;

        public AsyncSimpleModelConstantCache([NotNull]
                                             Func<TKey, Task<TModel>> getValueOnCacheMissFunction) 
            : this(getValueOnCacheMissFunction, 
                 EqualityComparer<TKey>.Default,
                 null) { }

        public AsyncSimpleModelConstantCache([NotNull]
                                             Func<TKey, Task<TModel>> getValueOnCacheMissFunction,
                                             [NotNull]
                                             IEqualityComparer<TKey>  keyComparer,
                                             [CanBeNull]
                                             Func<TModel, Int64>      sizeEstimationFunction)
        {
            Guard.IsNotNull(getValueOnCacheMissFunction);
            Guard.IsNotNull(keyComparer);
            //Shoot you if you add something that extends IDisposable to the cache. You have to add special eviction handling to that scenario.
            if(typeof(IDisposable).IsAssignableFrom(typeof(TModel)))
            {
                throw new InvalidOperationException($"{nameof(TModel)} extends {nameof(IDisposable)} which is not allowed because this cache does not evict or dispose of any items.");
            }   

            m_KeyValueMap            = new ConcurrentDictionary<TKey, CacheItem>(keyComparer);
            m_GetValueOnCacheMissFunction = getValueOnCacheMissFunction;
            m_SizeEstimationFunction      = sizeEstimationFunction;
        }

        public void EnableFlyWeightKeyUsage([NotNull] Func<TKey, TKey> keyCloneMethod)
        {
            Guard.IsNotNull(keyCloneMethod);
            m_KeyCloneMethod     = keyCloneMethod;
            m_IsFlyWeightEnabled = true;
        }

        /// <summary>
        /// Count reads IsValueCreated before Value, so it never starts a load. Unstarted entries
        /// are not counted.
        /// </summary>
        public Int32 Count => m_KeyValueMap.Values.Count(ci => ci.Value.IsValueCreated && ci.Value.Value != null);

        public Int64? Size
        {
            get
            {
                if(m_SizeEstimationFunction == null)
                {
                    return null;
                }
                Int64 retSize = BaseSize;
                foreach (CacheItem ci in m_KeyValueMap.Values)
                {
                    if (ci.Value.IsValueCreated && ci.Value.Value != null)
                    {
                        Task<TModel> task = ci.Value.Value;
                        if (task.IsCompleted)
                        {
                            retSize += CacheItemSize + m_SizeEstimationFunction.Invoke(task.Result);
                        }
                    }
                }

                return retSize;
            }
        }

        public async Task<TModel> GetAsync(TKey key)
        {
            CacheItem result;
            if (m_IsFlyWeightEnabled)
            {
                // This is a TryGetValue check first, so the key is cloned only for genuinely new
                // entries.
                if (!m_KeyValueMap.TryGetValue(key, out result))
                {
                    key    = m_KeyCloneMethod.Invoke(key);
                    result = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);
                }
            }
            else
            {
                result = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);
            }
            
            // The exception is held until the entry has been reset, so the reset happens before it
            // is rethrown.
            Exception? unhandledException = null;
            //While we can throw an exception inside the extraction logic
            //we should try to not eratically throw exceptions during extraction
            //because it will make everything else very complicated.
            TModel model = default(TModel);
            try
            {
                model = await result.Value.Value;
            }
            catch (Exception e)
            {
                unhandledException = e;
            }

            //But if the extraction fails
            if (model == null
             || unhandledException != null)
            {
                //then you expire the extraction immediate.
                lock (result)
                {
                    // A null result or a failure gets a fresh, unstarted Lazy, so the next request
                    // loads again. PerformMaintenance then removes the entry if no one has
                    // requested it yet.
                    result.Value = GetItemOnMiss(key).Value;
                }
            }
            //if the user built their extraction process for exception handling and exceptions are thrown, lets rethrow them.
            if (unhandledException != null)
            {
                // ExceptionDispatchInfo rethrows with the original stack trace.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(unhandledException)
                      .Throw();
            }
            return model;
        }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public void PerformMaintenance()
        {
            //There is a little maintenance if and only if there is a value and its valid.
            foreach (KeyValuePair<TKey, CacheItem> pair in m_KeyValueMap)
            {
                Lazy<Task<TModel>> asyncLazy = pair.Value.Value;
                //completed, successful or failed, are empty futures. Try to clean them up.
                //purposefully I am using the IsValueCreated here to ensure the lazy load factory is closured.
                //checking the Value and awaiting it or doing anything with its value will cause the loader
                //factory to be created permanently required it during maintenance - another reason not to call it.
                if (!asyncLazy.IsValueCreated || asyncLazy.Value == null)
                {
                    m_KeyValueMap.TryRemove(pair.Key, out _);
                }
            }
        }

        public void ClearCache() { m_KeyValueMap.Clear(); }

        private CacheItem GetItemOnMiss(TKey key)
        {
            return new CacheItem()
                   {
                       Value = new Lazy<Task<TModel>>(() => m_GetValueOnCacheMissFunction(key))
                   };
        }

        private class CacheItem : BaseModel
        {
            public Lazy<Task<TModel>> Value { get; set; }
        }
    }
}
