using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// Lazy-loading cache that drops an entry when it is older than the default life or when the
    /// model reports IsExpired.
    /// </summary>
    public sealed class SimpleExpiringModelCache<TKey, TModel> : IMaintenanceRequired
        where TModel : BaseModel , IExpiringModel
    {
        private readonly ConcurrentDictionary<TKey, CacheItem> m_KeyValueMap;
        private readonly Func<TKey, TModel> m_GetValueOnCacheMissFunction;
        private readonly TimeSpan m_DefaultLifeOfObject;
        private readonly Func<TModel, long> m_SizeEstimationFunction;

        /// <summary>
        /// Set only by EnableFlyWeightKeyUsage; unused while m_IsFlyWeightEnabled is false.
        /// </summary>
        private Func<TKey, TKey> m_KeyCloneMethod;
        private bool m_IsFlyWeightEnabled;

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  This will also self-invalidate the cache based upon the model being cached off.  The default 
        /// eviction time is 15 minutes.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        public SimpleExpiringModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction) : this(getValueOnCacheMissFunction, TimeSpan.FromMinutes(15))
        {}

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  This will also self-invalidate the cache based upon the model being cached off.  The default 
        /// eviction time is 15 minutes.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        /// <param name="defaultLifeOfObject">The default life of object.</param>
        public SimpleExpiringModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, TimeSpan defaultLifeOfObject) : this(getValueOnCacheMissFunction, defaultLifeOfObject, null, null)
        {}

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  This will also self-invalidate the cache based upon the model being cached off, plus it will
        /// compute the total estimated size of all cache items (including key sizes) based upon the passed in sizeEstimationFunction.
        /// The default eviction time is 15 minutes.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        /// <param name="sizeEstimationFunction">The size estimation function.</param>
        public SimpleExpiringModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, Func<TModel, long> sizeEstimationFunction) : this(getValueOnCacheMissFunction, TimeSpan.FromMinutes(15), EqualityComparer<TKey>.Default, sizeEstimationFunction)
        {}

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  This will also self-invalidate the cache based upon the model being cached off.  The default 
        /// eviction time is 15 minutes.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">The get value on cache miss function.</param>
        /// <param name="keyComparer">The key comparer.</param>
        public SimpleExpiringModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, IEqualityComparer<TKey> keyComparer) : this(getValueOnCacheMissFunction, TimeSpan.FromMinutes(15), keyComparer, null)
        {}

        /// <summary>
        /// Serialises PerformMaintenance runs only; Get does not take this lock.
        /// </summary>
        private readonly object m_Padlock = new object();

        /// <summary>
        /// An easy to consume (fire and forget) caching mechanism used to take of the "heavy lifting" associated with thread safety and 
        /// cache invalidation.  This implementation will always call the backing GetValueOnCacheMissFunction (and more importantly 
        /// potentially then cache the value) if one's requested from cache after a certain amount of time passes depending on what designer
        /// decides is the expiration time.  This will also self-invalidate the cache based upon the model being cached off, plus it will
        /// compute the total estimated size of all cache items (including key sizes) based upon the passed in sizeEstimationFunction.
        /// </summary>
        /// <param name="getValueOnCacheMissFunction">A simple pass through fallback function that will get called when we miss the cache</param>
        /// <param name="defaultLifeOfObject">The default life of each cache item before it gets invalidated and reloaded again from the
        /// cache miss function</param>
        /// <param name="keyComparer">Optional parameter that allows you to pass in a custom implementation of equality comparison for the
        /// key object</param>
        /// <param name="sizeEstimationFunction">Optional parameter used to compute the total estimated byte size for the collection, computation only
        /// gets done when the Size property is accessed</param>
        /// <exception cref="ArgumentNullException">getValueOnCacheMissFunction</exception>
        /// <exception cref="ArgumentNullException">keyComparer</exception>
        public SimpleExpiringModelCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction, TimeSpan defaultLifeOfObject, [CanBeNull] IEqualityComparer<TKey> keyComparer, [CanBeNull] Func<TModel, long> sizeEstimationFunction)
        {
            // Make sure a proper retrieval function was passed in
            Guard.IsNotNull( getValueOnCacheMissFunction );

            // Make sure the life of the cache isn't crazy
            Guard.IsWithinInclusiveRange( defaultLifeOfObject.TotalMilliseconds, 100, TimeSpan.FromDays( 365.25 ).TotalMilliseconds );

            // If passing in a null keyComparer just use the EqualityComparer default
            if( keyComparer == null )
            {
                keyComparer = EqualityComparer<TKey>.Default;
            }

            // Make sure there's a proper key comparer
            Guard.IsNotNull( keyComparer );

            // Lets see if the model being passed in implements IDisposable
            if( typeof( IDisposable ).IsAssignableFrom( typeof( TModel ) ) == true )
            {
                // Yep, we got one so raise an error, this generic cache does not free on object eviction
                throw new InvalidOperationException( "TModel extends IDisposable which is not allowed because this cache does not dispose of any items on eviction." );
            }

            // Create the backing store
            m_KeyValueMap = new ConcurrentDictionary<TKey, CacheItem>( keyComparer );
            m_GetValueOnCacheMissFunction = getValueOnCacheMissFunction;

            m_DefaultLifeOfObject = defaultLifeOfObject;
            m_SizeEstimationFunction = sizeEstimationFunction;

            m_IsFlyWeightEnabled = false;
        }

        /// <summary>
        /// Indicates that the cache is solely relying on Guid values for it's TKey.  When you call this method you need to pass in a function
        /// that will create a new Guid of the type being used by TKey to represent keys that are inserted into this cache.  Please note that
        /// this function will be called through the cache multiple times for each key, specifically (if it's a miss) to create the key and 
        /// place the key into the cache.
        /// </summary>
        /// <param name="keyCloneMethod">The key clone method.</param>
        /// <exception cref="ArgumentNullException">keyCloneMethod</exception>
        public void EnableFlyWeightKeyUsage( [NotNull] Func<TKey, TKey> keyCloneMethod )
        {
            // Just make sure this isn't null so we can call it, I chose this interface because .Net doesn't work with calling Guid.NewGuid
            // for a key type that's not actually Guid (values are not actually interchangable) this interface can be used as an avenue so that
            // callers can force proper clone methods to be called.
            Guard.IsNotNull( keyCloneMethod );
            // The clone method is assigned before the flag so a thread that sees the flag set
            // finds a method to call.
            m_KeyCloneMethod = keyCloneMethod;
            m_IsFlyWeightEnabled = true;
        }

        public bool ContainsKey( TKey key )
        {
            return m_KeyValueMap.ContainsKey( key );
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>TModelCacheItem.</returns>
        public TModel Get( TKey key )
        {
            return GetHelper(key, 0);
        }

        /// <summary>
        /// Gets the helper.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="retryCount">The retry count.</param>
        /// <returns>TModel.</returns>
        [CanBeNull]
        private TModel GetHelper(TKey key, int retryCount)
        {
            // Caps recursion when the loader keeps returning expired models; after 11 tries the
            // caller gets null instead of a stack overflow.
            if( retryCount > 10 )
            {
                return null;
            }

            CacheItem item;

            if( m_IsFlyWeightEnabled == true )
            {
                // Clones the key only on a miss, so the stored key is a fresh copy instead of the
                // caller's instance; hits reuse the stored key.
                if( m_KeyValueMap.TryGetValue(key, out item) == false )
                {
                    key = m_KeyCloneMethod( key );

                    item = m_KeyValueMap.GetOrAdd( key, GetItemOnMiss );
                }
            }
            else
            {
                item = m_KeyValueMap.GetOrAdd(key, GetItemOnMiss);
            }

            DateTime utcNow = DateTime.UtcNow;
            // Lock-free check first, then a recheck under the item lock so only one thread
            // replaces a stale Lazy.
            if( utcNow.Subtract( item.InsertTime ) > m_DefaultLifeOfObject )
            {
                lock( item )
                {
                    utcNow = DateTime.UtcNow;

                    if( utcNow.Subtract( item.InsertTime ) > m_DefaultLifeOfObject)
                    {
                        // A fresh Lazy with ExecutionAndPublication runs the loader once even when
                        // many threads read it at the same time.
                        item.Value = CreateLoadLazy( key );
                        item.InsertTime = DateTime.UtcNow;
                    }
                }
            }

            try
            {
                var returnValue = item.Value.Value;

                // A null from the loader is returned as null and stays cached until age or
                // maintenance removes it.
                if( returnValue == null )
                {
                    return null;
                }

                if( returnValue.IsExpired )
                {
                    lock( item )
                    {
                        // Only replaces a Lazy that has produced a value, so a reload another
                        // thread installed meanwhile is not thrown away.
                        if( item.Value.IsValueCreated == true )
                        {
                            item.Value = CreateLoadLazy( key );
                            item.InsertTime = DateTime.UtcNow;
                        }
                    }

                    // If we got an expired item try it all over again (recursive) up to 10 times
                    return GetHelper( key, retryCount + 1 );
                }

                return returnValue;
            }
            catch( Exception e )
            {
                // Swaps in a new Lazy after the loader throws so the next call retries instead of
                // getting the failure again; the exception still reaches the caller.
                item.Value = CreateLoadLazy( key );
                item.InsertTime = DateTime.UtcNow;

                // This is important because our Lazy left the state IsValueCreated = false, but it failed, which is actually an undefined state in the lazy
                // therefore we need to recreate it so that subsequent attempts (on the current thread) or on different that things get handled properly
                // DO NOT THROW e!!! because it'll destroy the stack trace, reference: https://msdn.microsoft.com/en-us/library/ms182363.aspx
                throw;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private Lazy<TModel> CreateLoadLazy(TKey key)
        {
            return new Lazy<TModel>(() => m_GetValueOnCacheMissFunction(key), LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// Performs the cache maintenance and prepares stale items to be released back to the caller
        /// </summary>
        public void PerformMaintenance()
        {
            lock( m_Padlock )
            {
                var utcNow = DateTime.UtcNow;

                // Removing while enumerating is allowed on ConcurrentDictionary; the enumeration
                // may or may not see entries changed during the loop.
                foreach( var keyValuePair in m_KeyValueMap )
                {
                    // Age is checked first so stale entries are dropped without running their
                    // loader.
                    if( utcNow.Subtract( keyValuePair.Value.InsertTime ) > m_DefaultLifeOfObject )
                    {
                        // Item is expired because it's completely out of the default life of the object
                        m_KeyValueMap.TryRemove( keyValuePair.Key, out _ );
                    }
                    else if( keyValuePair.Value.Value.IsValueCreated == true )
                    {
                        var content = keyValuePair.Value.Value.Value;

                        if( content == null || content.IsExpired == true )
                        {
                            // Value is already created and expired
                            m_KeyValueMap.TryRemove( keyValuePair.Key, out _ );
                        }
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
        public int Count
        {
            get
            {
                return m_KeyValueMap.Count;
            }
        }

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
                    // Entries not yet loaded or loaded as null count as zero, so the total ignores
                    // pending loads.
                    if( value.Value.IsValueCreated == true && value.Value.Value != null )
                    {
                        var castedValue = value.Value.Value;

                        retVal += 4 * sizeof(long) + m_SizeEstimationFunction( castedValue );
                    }
                }

                return retVal;
            }
        }

        public void Clear()
        {
            m_KeyValueMap.Clear();
        }

        private CacheItem GetItemOnMiss( TKey key )
        {
            // This first Lazy uses the default mode, which for a Lazy built from a function is
            // ExecutionAndPublication, the same as reloads.
            return new CacheItem
            {
                Value = new Lazy<TModel>(() => m_GetValueOnCacheMissFunction(key)),
                InsertTime = DateTime.UtcNow,
            };
        }

        private class CacheItem : BaseModel
        {
            #region Constructors
            public CacheItem()
            {}
            #endregion
            #region Properties
            public Lazy<TModel> Value { get; set; }

            public DateTime InsertTime { get; set; }
            #endregion
        }
    }
}
