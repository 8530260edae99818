/*
 * Keeps a two-way mapping between keys and values by caching the results of two caller-supplied
 * conversion functions, one for each direction. A forward cache keyed by TKey and a reverse cache
 * keyed by TValue each hold CacheItem pairs, built by a private factory that calls the matching
 * function. Lookups and the read-only dictionary views both go through these caches, and each view
 * turns a CacheItem into the side the caller asked for. The two directions fill independently, so
 * a forward lookup never adds anything to the reverse cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BrateRel.Shared.Core.Attributes;
using NotNullAttribute = BrateRel.Shared.Core.Attributes.NotNullAttribute;

namespace BrateRel.Shared.Core.Caching
{
    public sealed class BidirectionalKeyValueMap<TKey, TValue>
    {
        #region Member Variables

        /// <summary>
        /// Holds pairs built from keys, and both GetValueFromKey and the forward dictionary view
        /// read from it.
        /// </summary>
        private readonly SimpleModelConstantCache<TKey, CacheItem> m_ForwardMapCache;
        private readonly SimpleModelConstantCache<TValue, CacheItem> m_ReverseMapCache;

        private readonly Func<TKey, TValue> m_GetValueFromKeyFunction;
        private readonly Func<TValue, TKey> m_GetKeyFromValueFunction;

        /// <summary>
        /// Created on first request and then reused, so every caller gets the same view object.
        /// </summary>
        private IReadOnlyDictionary<TKey, TValue> m_ForwardReadOnlyDictionary;
        private IReadOnlyDictionary<TValue, TKey> m_ReverseReadOnlyDictionary;

        #endregion

        public BidirectionalKeyValueMap([NotNull] Func<TKey, TValue> getValueFromKeyFunction, [NotNull] Func<TValue, TKey> getKeyFromValueFunction, IEqualityComparer<TKey> keyComparer = null, IEqualityComparer<TValue> valueComparer = null)
        {
            // Both functions are checked before any cache is built, because each cache's item
            // factory calls one of them.
            Guard.IsNotNull( getValueFromKeyFunction, nameof( getValueFromKeyFunction ) );
            m_GetValueFromKeyFunction = getValueFromKeyFunction;

            Guard.IsNotNull( getKeyFromValueFunction, nameof( getKeyFromValueFunction ) );
            m_GetKeyFromValueFunction = getKeyFromValueFunction;

            // A null comparer falls back to the type's default equality, so each cache always gets
            // a comparer.
            if( keyComparer == null )
            {
                keyComparer = EqualityComparer<TKey>.Default;
            }

            if( valueComparer == null )
            {
                valueComparer = EqualityComparer<TValue>.Default;
            }

            // Each cache gets its own builder, so the forward cache holds pairs computed from keys
            // and the reverse cache holds pairs computed from values.
            m_ForwardMapCache = new SimpleModelConstantCache<TKey, CacheItem>(GetValueCacheItemFromKey, keyComparer);
            m_ReverseMapCache = new SimpleModelConstantCache<TValue, CacheItem>(GetKeyCacheItemFromValue, valueComparer);

            m_ForwardReadOnlyDictionary = null;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public IReadOnlyDictionary<TKey, TValue> GetForwardReadOnlyDictionary()
        {
            // The first check skips the lock once the view exists, and the check inside the lock
            // keeps two racing threads from both building a wrapper.
            if( m_ForwardReadOnlyDictionary == null )
            {
                lock( this )
                {
                    if( m_ForwardReadOnlyDictionary == null )
                    {
                        // The wrapper turns each cached pair into its Value, so for a pair built
                        // from key 7 to "seven", looking up 7 returns "seven".
                        m_ForwardReadOnlyDictionary = new ReadOnlyDictionaryWrapper<TKey, TValue>(m_ForwardMapCache, c => c.Value);
                    }
                }
            }

            return m_ForwardReadOnlyDictionary;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public IReadOnlyDictionary<TValue, TKey> GetReverseReadOnlyDictionary()
        {
            if( m_ReverseReadOnlyDictionary == null )
            {
                lock( this )
                {
                    if( m_ReverseReadOnlyDictionary == null )
                    {
                        // Same pattern in reverse: a pair built from "seven" yields its Key, 7.
                        m_ReverseReadOnlyDictionary = new ReadOnlyDictionaryWrapper<TValue, TKey>(m_ReverseMapCache, c => c.Key);
                    }
                }
            }

            return m_ReverseReadOnlyDictionary;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public TValue GetValueFromKey( TKey key )
        {
            return m_ForwardMapCache.Get(key).Value;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public TKey GetKeyFromValue( TValue value )
        {
            return m_ReverseMapCache.Get(value).Key;
        }

        #region Private Functions

        private CacheItem GetValueCacheItemFromKey( TKey key )
        {
            // The key is stored next to the computed value so that one CacheItem type serves both
            // directions.
            return new CacheItem(key, m_GetValueFromKeyFunction( key ));
        }

        private CacheItem GetKeyCacheItemFromValue( TValue value )
        {
            return new CacheItem(m_GetKeyFromValueFunction( value ), value);
        }

        #endregion
        
        #region Nested Types
        
        /// <summary>
        /// Immutable pair whose two halves are set once in the constructor.
        /// </summary>
        private class CacheItem : BaseModel
        {
            public CacheItem(TKey key, TValue value)
            {
                Key = key;
                Value = value;
            }

            public TKey Key { get; }

            public TValue Value { get; }
        }

        private class ReadOnlyDictionaryWrapper<TWrapperKey, TWrapperValue> : IReadOnlyDictionary<TWrapperKey, TWrapperValue>
        {
            private readonly IReadOnlyDictionary<TWrapperKey, CacheItem> m_ReadOnlyCache;
            private readonly Func<CacheItem, TWrapperValue> m_GetValueFromCacheItemFunction;

            public ReadOnlyDictionaryWrapper(IReadOnlyDictionary<TWrapperKey, CacheItem> readOnlyCache, Func<CacheItem, TWrapperValue> getValueFromCacheItemFunction)
            {
                m_ReadOnlyCache = readOnlyCache;
                m_GetValueFromCacheItemFunction = getValueFromCacheItemFunction;
            }

            public bool ContainsKey(TWrapperKey key)
            {
                return m_ReadOnlyCache.ContainsKey(key);
            }

            public bool TryGetValue(TWrapperKey key, out TWrapperValue value)
            {
                // The wrapper function runs only on a hit; a miss returns false with the default
                // value.
                if( m_ReadOnlyCache.TryGetValue(key, out var item) )
                {
                    value = m_GetValueFromCacheItemFunction( item );
                    return true;
                }

                value = default( TWrapperValue );
                return false;
            }

            public IEnumerable<TWrapperKey> Keys => m_ReadOnlyCache.Keys;
            public TWrapperValue this[TWrapperKey key] => m_GetValueFromCacheItemFunction(m_ReadOnlyCache[key]);

            /// <summary>
            /// Values go through Select lazily, so each enumeration calls the wrapper function
            /// again on the current cache contents.
            /// </summary>
            [SuppressMessage("Microsoft.Performance", "CA1819:Properties should not return arrays")]
            public IEnumerable<TWrapperValue> Values => m_ReadOnlyCache.Values.Select(m_GetValueFromCacheItemFunction);

            public int Count => m_ReadOnlyCache.Count;

            /// <summary>
            /// Pairs are yielded one at a time and converted as they are reached, so nothing is
            /// copied up front.
            /// </summary>
            public IEnumerator<KeyValuePair<TWrapperKey, TWrapperValue>> GetEnumerator()
            {
                foreach( var kvp in m_ReadOnlyCache )
                {
                    yield return new KeyValuePair<TWrapperKey, TWrapperValue>(kvp.Key, m_GetValueFromCacheItemFunction(kvp.Value));
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
        
        #endregion
    }
}
