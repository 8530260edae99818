using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// Lazy-loading cache that expires entries only by age, unlike the expiring variant which also
    /// asks the model.
    /// </summary>
    public sealed class SimpleModelCache<TKey, TModel> : IMaintenanceRequired
        where TModel : BaseModel
    {
        private readonly ConcurrentDictionary<TKey, CacheItem> m_KeyValueMap;
        private readonly Func<TKey, TModel> m_GetValueOnCacheMissFunction;
        private readonly TimeSpan m_DefaultLifeOfObject;
        private readonly Func<TModel, long> m_SizeEstimationFunction;

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  The default eviction time is 15 seconds.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        public SimpleModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction) : this(getValueOnCacheMissFunction, TimeSpan.FromSeconds(15))
        {}

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  The default eviction time is 15 seconds.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        /// <param name="defaultLifeOfObject">The default life of object.</param>
        public SimpleModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, TimeSpan defaultLifeOfObject) : this(getValueOnCacheMissFunction, defaultLifeOfObject, null, null)
        {}

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  The default eviction time is 15 seconds.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        /// <param name="keyComparer">The key comparer.</param>
        public SimpleModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, IEqualityComparer<TKey> keyComparer) : this(getValueOnCacheMissFunction, TimeSpan.FromSeconds(15), keyComparer, null)
        {}

        private readonly object m_Padlock = new object();

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">A simple pass through fallback function that will get called when we miss the cache</param>
        /// <param name="defaultLifeOfObject">The default life of each cache item before it gets invalidated and reloaded again from the
        /// cache miss function</param>
        /// <param name="keyComparer">Optional parameter that allows you to pass in a custom implementation of equality comparison for the
        /// key object</param>
        /// <param name="sizeEstimationFunction">Optional parameter used to compute the total estimated byte size for the collection, computation only
        /// gets done when the Size property is accessed</param>
        /// <exception cref="System.ArgumentNullException">getValueOnCacheMissFunction</exception>
        /// <exception cref="System.InvalidOperationException">If the TModel generic type extends IDisposable which isn't supported by this cache</exception>
        /// <exception cref="System.ArgumentNullException">keyComparer</exception>
        public SimpleModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, TimeSpan defaultLifeOfObject, [CanBeNull] IEqualityComparer<TKey> keyComparer, [CanBeNull] Func<TModel, long> sizeEstimationFunction)
        {
            Guard.IsNotNull( getValueOnCacheMissFunction );
            // Life must be between 100 ms and 365.25 days inclusive, given in milliseconds.
            Guard.IsWithinInclusiveRange( defaultLifeOfObject.TotalMilliseconds, 100, TimeSpan.FromDays( 365.25 ).TotalMilliseconds );

            if( keyComparer == null )
            {
                keyComparer = EqualityComparer<TKey>.Default;
            }

            Guard.IsNotNull( keyComparer );

            // The cache never disposes evicted items, so disposable models are refused at
            // construction.
            if( typeof( IDisposable ).IsAssignableFrom( typeof( TModel ) ) == true )
            {
                throw new InvalidOperationException( "TModel extends IDisposable which is not allowed because this cache does not dispose of any items on eviction." );
            }

            m_KeyValueMap = new ConcurrentDictionary<TKey, CacheItem>( keyComparer );

            m_GetValueOnCacheMissFunction = getValueOnCacheMissFunction;
            m_DefaultLifeOfObject = defaultLifeOfObject;
            m_SizeEstimationFunction = sizeEstimationFunction;
        }

        public TModel this[TKey key] => Get(key);

        public TModel Get(TKey key)
        {
            // GetOrAdd may call GetItemOnMiss on more than one racing thread, but only one
            // CacheItem is kept and the loser's Lazy never runs.
            var currentCacheItem = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);

            var cacheLifeOfObject = m_DefaultLifeOfObject;

            // Lock-free age check first; the recheck under the item lock stops two threads
            // replacing the same stale Lazy.
            if( DateTime.UtcNow.Subtract( currentCacheItem.InsertTime ) > cacheLifeOfObject )
            {
                lock( currentCacheItem )
                {
                    if( DateTime.UtcNow.Subtract( currentCacheItem.InsertTime ) > cacheLifeOfObject )
                    {
                        // No exception handling here: if the loader throws, the Lazy caches that
                        // exception and rethrows it until the entry ages out.
                        currentCacheItem.Value = new Lazy<TModel>(() => m_GetValueOnCacheMissFunction(key));
                        currentCacheItem.InsertTime = DateTime.UtcNow;
                    }
                }
            }

            // Once the item is found fresh, a slow load only holds up the threads reading that one
            // key.
            return currentCacheItem.Value.Value;
        }

        /// <summary>
        /// Performs the cache maintenance and prepares stale items to be released back to the caller
        /// </summary>
        public void PerformMaintenance()
        {
            var cacheLifeOfObject = m_DefaultLifeOfObject;

            lock( m_Padlock )
            {
                var utcNow = DateTime.UtcNow;

                foreach( var keyValuePair in m_KeyValueMap )
                {
                    // Only age is checked here; items are never loaded or inspected during
                    // maintenance.
                    if( utcNow.Subtract( keyValuePair.Value.InsertTime ) > cacheLifeOfObject )
                    {
                        // Item is expired because it's completely out of the default life of the object
                        m_KeyValueMap.TryRemove( keyValuePair.Key, out _ );
                    }
                }
            }
        }

        /// <summary>
        /// Gets the count of items stored in the cache
        /// </summary>
        /// <remarks>
        /// WARNING! This method is subject to concurrency issues.  If you are using some kind of 
        /// locking mechanism to prevent what this property returns from being invalidated as soon as its returned
        /// make sure you put the value right back into a local variable to prevent multiple threaded guessing.
        /// </remarks>
        public int Count => m_KeyValueMap.Count;

        /// <summary>
        /// Gets the estimated total memory size of the cache
        /// </summary>
        /// <value>
        /// Could be null if the size estimation function wasn't specified
        /// </value>
        public long? Size
        {
            get
            {
                if( m_SizeEstimationFunction == null )
                {
                    return null;
                }

                // Base Size: Concurrent Dictionary + Collection Overhead
                long retVal = 5 * sizeof( long );

                // Iterate over all items and add up the estimated size of each one (plus 1 more because of overhead)
                foreach( var value in m_KeyValueMap.Values )
                {
                    if( value.Value.IsValueCreated == true && value.Value.Value != null )
                    {
                        var castedValue = value.Value.Value;

                        retVal += 3 * sizeof(long) + m_SizeEstimationFunction( castedValue );
                    }
                }

                return retVal;
            }
        }

        public void Clear()
        {
            // Loads already running finish against their own Lazy, but the results are dropped
            // with the cleared entries.
            m_KeyValueMap.Clear();
        }

        private CacheItem GetItemOnMiss( TKey key )
        {
            return new CacheItem
            {
                Value = new Lazy<TModel>(() => m_GetValueOnCacheMissFunction(key)),
                InsertTime = DateTime.UtcNow,
            };
        }

        private class CacheItem : BaseModel
        {
            #region Properties
            public Lazy<TModel> Value { get; set; }

            public DateTime InsertTime { get; set; }
            #endregion
        }
    }
}
