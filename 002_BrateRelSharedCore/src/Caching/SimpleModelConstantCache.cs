/*
 * Caches models per key for the life of the object. Get loads a missing key through the miss
 * function, and keeps the load behind a Lazy in a concurrent map so that callers racing for one
 * key share one result. If the load throws, Get drops the entry again. The read-only dictionary
 * members see only entries whose load has finished, so a key that is still loading or was never
 * requested reads as absent.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// The synchronous twin of AsyncSimpleModelConstantCache: each item is loaded lazily the first
    /// time its key is requested and then kept for ever. Reads as a dictionary of the loaded items.
    /// </summary>
    public sealed class SimpleModelConstantCache<TKey, TModel> : IReadOnlyDictionary<TKey, TModel>
        where TModel : BaseModel
    {
        private readonly ConcurrentDictionary<TKey, Lazy<TModel>> m_KeyValueMap;
        private readonly Func<TKey, TModel> m_GetValueOnCacheMissFunction;

        public SimpleModelConstantCache([NotNull] Func<TKey, TModel> getValueOnCacheMissFunction,
                                        [NotNull] IEqualityComparer<TKey> keyComparer)
        {
            Guard.IsNotNull(getValueOnCacheMissFunction);
            Guard.IsNotNull(keyComparer);
            if (typeof(IDisposable).IsAssignableFrom(typeof(TModel)))
            {
                throw new InvalidOperationException($"{nameof(TModel)} extends {nameof(IDisposable)} which is not allowed because this cache does not evict or dispose of any items.");
            }

            m_KeyValueMap                 = new ConcurrentDictionary<TKey, Lazy<TModel>>(keyComparer);
            m_GetValueOnCacheMissFunction = getValueOnCacheMissFunction;
        }

        public TModel Get(TKey key)
        {
            // In a race, GetOrAdd may build more than one Lazy, but only one is stored and
            // returned. In its default mode that Lazy runs the miss function once for all callers.
            var lazy = m_KeyValueMap.GetOrAdd(key, k => new Lazy<TModel>(() => m_GetValueOnCacheMissFunction(k)));
            // Lazy in its default mode keeps a thrown exception and rethrows it on every later
            // read, so a failed entry would fail for ever. The key-and-value TryRemove removes the
            // entry only if it still holds this Lazy, so an entry added since by another caller
            // stays.
            try
            {
                return lazy.Value;
            }
            catch
            {
                // A failed load is not kept, so the next request loads again.
                m_KeyValueMap.TryRemove(new KeyValuePair<TKey, Lazy<TModel>>(key, lazy));
                throw;
            }
        }

        /// <summary>
        /// Each enumeration reads the live map, so Count, Keys and Values are separate snapshots.
        /// They can disagree if a load finishes between two reads.
        /// </summary>
        private IEnumerable<KeyValuePair<TKey, TModel>> Loaded =>
            m_KeyValueMap.Where(p => p.Value.IsValueCreated).Select(p => new KeyValuePair<TKey, TModel>(p.Key, p.Value.Value));

        public int Count => Loaded.Count();

        public bool ContainsKey(TKey key) => TryGetValue(key, out _);

        public bool TryGetValue(TKey key, out TModel value)
        {
            // A loaded value of null counts as absent. If the miss function returned null, Get
            // returns null, but TryGetValue and ContainsKey give false and the indexer throws.
            value = m_KeyValueMap.TryGetValue(key, out var lazy) && lazy.IsValueCreated ? lazy.Value : default;
            return value != null;
        }

        /// <summary>
        /// Never loads. A key that Get has not loaded yet throws KeyNotFoundException.
        /// </summary>
        public TModel this[TKey key] => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException();

        public IEnumerable<TKey> Keys => Loaded.Select(p => p.Key);

        public IEnumerable<TModel> Values => Loaded.Select(p => p.Value);

        public IEnumerator<KeyValuePair<TKey, TModel>> GetEnumerator() => Loaded.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
