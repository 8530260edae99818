using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace BrateRel.Shared.Core.Caching
{
	/// <summary> Thread safe cache that automatically manages the lifetime of the objects in it. </summary>
	/// <typeparam name="TKey">Type of key</typeparam>
	/// <typeparam name="TValue">Type of value</typeparam>
	public sealed class AsyncSelfMaintainingCache< TKey, TValue > : BaseModel, IMaintenanceRequired
	{
		// TYPES /////////////////////////////////////////////////////////////////////////////////////////////////////

		private class CacheItem : BaseModel
		{
			/// <summary>
			/// The Lazy lets GetOrAdd build a spare CacheItem under contention without starting a
			/// load, because a load starts only when Value is first read. A refresh replaces this
			/// Lazy in place.
			/// </summary>
			public Lazy< Task< TValue > > Value { get; set; }
			public DateTime InsertTime { get; set; }
		}

		// FIELDS ////////////////////////////////////////////////////////////////////////////////////////////////////
		private readonly ILog m_Log;

		private readonly ConcurrentDictionary< TKey, CacheItem > m_KeyValueMap;
		/// <summary>
		/// A key is queued each time a load for it completes successfully, so a refreshed key can
		/// appear more than once. Entries stay in the queue after their key is removed, until
		/// maintenance reaches them.
		/// </summary>
		private readonly ConcurrentQueue< TKey > m_KeysToMaintain;
		private readonly Func< TKey, Task< TValue > > m_GetValueOnCacheMissFunction;

		/// <summary>
		/// Default life of items in the cache. After this time has passed the value will re-requested
		/// via the GetValueOnCacheMissFunction during <see cref="PerformMaintenance"/>
		/// </summary>
		private readonly TimeSpan m_DefaultLifeOfObject;

		/// <summary>
		/// Function that can estimate the size of objects so that the cache can estimate its size with <see cref="Size"/>
		/// </summary>
		/// <remarks>This may be <c>null</c> if this functionality is not desired</remarks>
		private readonly Func< TValue, long > m_SizeEstimationFunction;

		private readonly int m_MaxNumberOfItemsToMaintain;

		/// <summary>
		/// SpinLock is a struct, so this field must not be readonly or copied. Otherwise TryEnter
		/// and Exit would act on a copy.
		/// </summary>
		private SpinLock m_MaintenanceLock;

		// CONSTRUCTION //////////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs a self maintaining cache that can hold values with a default lifespan of 15 minutes
		/// and refer misses automatically. Items are lazy loaded and this class does not store null values.
		/// Once an item is cached for 15 minutes it will be automatically fetched again centrally and
		/// the same task will be returned to the user.
		/// </summary>
		/// <param name="getValueOnCacheMissFunction">
		/// Function that is called to pull an item into the cache on a miss.
		/// The results are stored in a lazy that may have a configurable lifespan.
		/// This function should not return null.
		/// </param>
		/// <param name="keyComparer">
		/// Comparer to key type. If this is null, the default comparer is used. Most of the time we want
		/// to specify an IgnoreCase comparer if there are strings.
		/// </param>
		public AsyncSelfMaintainingCache(
			Func< TKey, Task< TValue > > getValueOnCacheMissFunction,
			IEqualityComparer< TKey > keyComparer
		)
			: this(
				  getValueOnCacheMissFunction,
				  TimeSpan.FromMinutes( 15 ),
				  keyComparer,
				  5,
				  null
			  )
		{
		}

		public AsyncSelfMaintainingCache(
			Func< TKey, Task< TValue > > getValueOnCacheMissFunction,
			TimeSpan defaultLifeOfObject,
			IEqualityComparer< TKey > keyComparer
		)
			: this(
				  getValueOnCacheMissFunction,
				  defaultLifeOfObject,
				  keyComparer,
				  5,
				  null
			  )
		{
		}

		public AsyncSelfMaintainingCache(
			Func< TKey, Task< TValue > > getValueOnCacheMissFunction,
			TimeSpan defaultLifeOfObject,
			IEqualityComparer< TKey > keyComparer,
			int maxNumberOfItemsToMaintain,
			Func< TValue, long > sizeEstimationFunction = null
		)
		{
			Guard.IsNotNull( getValueOnCacheMissFunction );
			// The lifetime must be from 100 ms up to 365.25 days, which is 31,557,600,000 ms.
			Guard.IsWithinInclusiveRange( defaultLifeOfObject.TotalMilliseconds, 100d, 365.25 * 24 * 60 * 60 * 1000 );
			// Each maintenance pass examines at least one queued key.
			Guard.IsGreaterThan( maxNumberOfItemsToMaintain, 0 );

			if( keyComparer == null )
			{
				keyComparer = EqualityComparer< TKey >.Default;
			}
			Guard.IsNotNull( keyComparer );

			// Make sure this isn't a disposable class because we are never going to call dispose.
			if( typeof( IDisposable ).IsAssignableFrom( typeof( TValue ) ) )
			{
				// Only the declared TValue is checked. A TValue of object still passes even if the
				// values stored implement IDisposable.
				throw new InvalidOperationException(
					"TModel extends IDisposable which is not allowed because this cache does not dispose of any items on eviction."
				);
			}

			m_KeyValueMap = new ConcurrentDictionary< TKey, CacheItem >( keyComparer );
			m_KeysToMaintain = new ConcurrentQueue< TKey >();
			m_DefaultLifeOfObject = defaultLifeOfObject;
			m_MaxNumberOfItemsToMaintain = maxNumberOfItemsToMaintain;
			m_SizeEstimationFunction = sizeEstimationFunction;

			m_Log = LogManager.GetLogger(
				"BrateRel.Shared.Core.Caching.AsyncSelfMaintainingCache<" +
				typeof( TKey ).Name +
				", " +
				typeof( TValue ).Name +
				">"
			);

			// The key is queued only after the load succeeds. A faulted load throws at the await
			// and is never queued, so its entry is removed from the map and the next call loads
			// the key again.
			m_GetValueOnCacheMissFunction = async ( TKey key ) =>
			{
				TValue result;
				try
				{
					result = await getValueOnCacheMissFunction( key );
				}
				catch
				{
					m_KeyValueMap.TryRemove( key, out CacheItem _ );
					throw;
				}
				m_KeysToMaintain.Enqueue( key );
				return result;
			};
		}

		// FUNCTIONS /////////////////////////////////////////////////////////////////////////////////////////////////


		/// <see cref="IMaintenanceRequired.Count"/>
		public int Count => m_KeyValueMap.Count;

		/// <see cref="IMaintenanceRequired.Size"/>
		/// <returns>
		/// The estimated size in bytes or null if this functionality cannot be provided by this cache.
		/// When constructing this object you must provide a function to estimate the size of the object.
		/// Without that estimation function you will never get a size estimate.
		/// This could be used to estimate in memory cache sizes.
		/// </returns>
		public long? Size
		{
			get
			{
				// If we don't have a size function, we can't do this.
				if( m_SizeEstimationFunction == null )
				{
					return null;
				}

				// For example, two completed values estimated at 100 and 200 give 56 + (32 + 100)
				// + (32 + 200) = 420.
				const long KEY_VALUE_SIZE_ESTIMATE = 32;

				// 56 is for the base object and each successful key and a guess at SpinLock and various other header objects.
				long runningTotal = 56;

				// Lazy.Value is read only once IsValueCreated is true, so measuring the size never
				// starts a load.
				foreach( var cacheItem in m_KeyValueMap.Values )
				{
					// Skip any loading / failure cases
					if( cacheItem.Value.IsValueCreated == false || cacheItem.Value.Value == null )
					{
						continue;
					}

					var val = cacheItem.Value.Value;
					if( val.Status != TaskStatus.RanToCompletion )
					{
						continue;
					}

					// The status check above means Result returns without blocking.
					runningTotal += KEY_VALUE_SIZE_ESTIMATE + m_SizeEstimationFunction( val.Result );
				}

				return runningTotal;
			}
		}

		/// <summary>
		/// Asynchronously gets a value from the cache
		/// </summary>
		/// <param name="key">Key that uniquely identifies the object to get from the cache</param>
		/// <returns>Task that will complete when the item is fetched from the cache</returns>
		public Task< TValue > GetAsync( TKey key )
		{
			// Maintenance runs before every lookup. Each call checks a bounded number of queued
			// keys, so a get stays cheap.
			PerformMaintenance();

			// If this is a key we don't have yet, create a new entry, get a value for it and queue the
			// key to maintain.
			var item = m_KeyValueMap.GetOrAdd( key, GetItemOnMiss );

			// See if this is an old entry that should be refreshed. In that case we will return a refreshed value.
			if( DateTime.UtcNow.Subtract( item.InsertTime ) > m_DefaultLifeOfObject )
			{
				// The second test inside the lock makes sure concurrent callers that saw the same
				// expired time replace the Lazy only once. CacheItem is private, so no outside
				// code can take this lock.
				lock( item )
				{
					if( DateTime.UtcNow.Subtract( item.InsertTime ) > m_DefaultLifeOfObject )
					{
						// Update this to a new lazy loaded task. Async methods are not started by default, but this is fine.
						item.Value = new Lazy< Task< TValue > >( ()
							=> m_GetValueOnCacheMissFunction( key ) );
						// The entry stays in the map, and its key is queued again when the new
						// load completes.
						item.InsertTime = DateTime.UtcNow;
					}
				}
			}

			// After a refresh, callers wait for the new load instead of getting the expired value,
			// and all callers share that one task.
			return item.Value.Value;
		}

		/// <summary>
		/// The key stays queued. Maintenance dequeues it later when it finds no entry for it.
		/// </summary>
		public bool RemoveItem( TKey key ) => m_KeyValueMap.TryRemove( key, out CacheItem _ );

		/// <see cref="ICache{TKey,TModel}.Clear"/>
		public void Clear() => m_KeyValueMap.Clear();

		/// <see cref="IMaintenanceRequired.PerformMaintenance"/>
		public void PerformMaintenance()
		{
			// We want to do this on a counted basis, not a scheduled basis, so that we don't have
			// to create another thread to do maintenance. We will attempt to perform maintenance
			// on each call until we are able to lock any maintenance lock.

			bool lockAcquired = false;
			// A zero timeout means a call never waits. If another thread holds the lock, this call
			// just skips maintenance.
			m_MaintenanceLock.TryEnter( 0, ref lockAcquired );
			if( lockAcquired )
			{
				try
				{
					RemoveOldItemsNonThreadSafe( m_MaxNumberOfItemsToMaintain );
				}
				catch( Exception exception )
				{
					// Exceptions are logged and not rethrown, so a maintenance failure does not
					// fail the GetAsync that triggered it.
					m_Log.Warn( "RemoveOldItemsNonThreadSafe unhandled exception.\r\n", exception );
				}

				m_MaintenanceLock.Exit();
			}
		}

		/// <summary>
		/// At most maxItemsToCheck queue heads are examined per call, and the pass stops at the
		/// first head that has not expired.
		/// </summary>
		private void RemoveOldItemsNonThreadSafe( int maxItemsToCheck )
		{
			// This function removes up to a max number of items that have passed their lifetime.

			// The way that we determine the oldest item is by reading the key's time that is on
			// the head of a queue. Since the queue enqueues the keys in accession order and
			// since they are never re-ordered or re-queued, the queue will natural be ordered.
			// When we dequeue items we determine if their value is a match for that key that is
			// at the head of the queue. If it is, we can delete that item. Otherwise we keep
			// dequeuing the oldest time items and deleting them to try to clean up old items.

			for( int i = 0; i < maxItemsToCheck; i++ )
			{
				// Peek at the next item in order to see if it is old enough to get
				// deleted. Most of the time we should failed this check because the
				// queue should be ordered with the items most likely out of date being at the head.
				// Try to dequeue, but that should never fail because we should have
				// the only thread since we have a lock.
				if(
					!m_KeysToMaintain.TryPeek( out TKey key )
				)
				{
					// List is empty.
					break;
				}

				// Lookup the key in the concurrently dictionary. If there is a value,
				// we can use that value too see if its time is old enough to delete
				if( !m_KeyValueMap.TryGetValue( key, out CacheItem cachedItem ) )
				{
					// Key is not in dictionary. We can just delete the key as there are
					// now no more entries in the cache.
					m_KeysToMaintain.TryDequeue( out TKey _ );
					// A stale key still uses up one of the maxItemsToCheck iterations.
					continue;
				}

				// If we are here, there is a key with an item value.
				DateTime now = DateTime.UtcNow;
				// This compares against the entry's current InsertTime, which a refresh may have
				// reset. For example, with a 15 minute lifetime, a head key refreshed 2 minutes
				// ago stops the pass until it expires again.
				if( ( now.Subtract( cachedItem.InsertTime ) < m_DefaultLifeOfObject ) )
				{
					// The next item to maintain is not old enough to be removed.
					break;
				}

				// There is a key in the collection and it is old enough to get removed.
				// Remove the item, and dequeue the key.
				// Dequeue first with a failure, but this indicates an error and is really
				// not recoverable... but we should assert that.
				// We don't care if we failed to remove the old value from the cache, it
				// probably just means that a get operation has already updated it.
				m_KeyValueMap.TryRemove( key, out CacheItem _ );
				// When a key was queued twice, the later copy finds no entry and is simply
				// dequeued.
				m_KeysToMaintain.TryDequeue( out TKey _ );
			}
		}

		// Callback from the Concurrent Dictionary when we get a cache miss
		private CacheItem GetItemOnMiss( TKey key ) => new CacheItem()
		{
			Value = new Lazy< Task< TValue > >( () => m_GetValueOnCacheMissFunction( key ) ), // Pulled value will be cached
			InsertTime = DateTime.UtcNow // Current time is the insertion time
		};
	}
}
