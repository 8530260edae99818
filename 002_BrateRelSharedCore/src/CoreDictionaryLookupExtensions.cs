/*
 * Groups a sequence into dictionaries keyed by a selector's output, where each key holds a list,
 * queue, set, nested map or count. Every builder makes a single pass over the input: it computes
 * the key, creates the key's bucket the first time that key appears, then adds to it, so each list
 * or queue keeps the items in input order. Shorter overloads forward to fuller ones, supplying an
 * identity value selector or a null comparer that is later swapped for the default. Two-level fan
 * maps are read back through GetValuesOrNull, which returns null on a miss, or GetValues, which
 * throws. How null input is handled differs by method: some throw, some return an empty map, and
 * the count map returns null.
 */
namespace BrateRel.Shared.Core
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Attributes;

    /// <summary>
    /// The methods keep no state; each builder call allocates its own outer dictionary and buckets.
    /// </summary>
    public static class CoreDictionaryLookupExtensions
    {
        [NotNull]
        [ContractAnnotation(@"items:null => halt")]
        public static IDictionary<TKey, List<TValue>> ToLookupMap<TKey, TValue>(
            [NotNull] this IEnumerable<TValue> items,
            [NotNull] Func<TValue, TKey> keySelector)
        {
            // Forwards to the three-type-parameter overload with TItem equal to TValue, so each
            // list holds the original items and the key comparer ends up as the default.
            return items.ToLookupMap(keySelector, item => item);
        }

        [NotNull]
        [ContractAnnotation(@"items:null => halt")]
        public static IDictionary<TKey, List<TValue>> ToLookupMap<TKey, TValue>(
            [NotNull] this IEnumerable<TValue> items,
            [NotNull] Func<TValue, TKey> keySelector,
            [CanBeNull] IEqualityComparer<TKey> keyComparer)
        {
            // A null keyComparer is allowed here; the full overload replaces it with the default
            // comparer.
            return items.ToLookupMap(keySelector, item => item, keyComparer);
        }

        [NotNull]
        [ContractAnnotation(@"items:null => halt")]
        public static IDictionary<TKey, List<TValue>> ToLookupMap<TKey, TValue, TItem>(
            [NotNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKey> keySelector,
            [NotNull] Func<TItem, TValue> valueSelector)
        {
            // The typed null routes to the comparer-taking overload below, which substitutes
            // EqualityComparer<TKey>.Default.
            return items.ToLookupMap(keySelector, valueSelector, (IEqualityComparer<TKey>) null);
        }

        [NotNull]
        [ContractAnnotation(@"items:null => halt")]
        public static IDictionary<TKey, List<TValue>> ToLookupMap<TKey, TValue, TItem>(
            [NotNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKey> keySelector,
            [NotNull] Func<TItem, TValue> valueSelector,
            [CanBeNull] IEqualityComparer<TKey> keyComparer)
        {
            // The input is checked before any enumeration, so a null sequence fails with no
            // selector having run.
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items), $@"The {nameof(items)} parameter cannot be null.");
            }
            Guard.IsNotNull(keySelector, nameof(keySelector));
            Guard.IsNotNull(valueSelector, nameof(valueSelector));

            // The comparer decides which keys share a bucket. For example, with
            // StringComparer.OrdinalIgnoreCase, keys "a" and "A" land in one list.
            keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;

            IDictionary<TKey, List<TValue>> results = new Dictionary<TKey, List<TValue>>(keyComparer);

            // Example: items 1,2,3,4 with key x % 2 give {1:[1,3], 0:[2,4]}. A key selector that
            // returns null makes the Dictionary lookup throw ArgumentNullException.
            foreach (TItem item in items)
            {
                var key = keySelector(item);
                if (!results.TryGetValue(key, out List<TValue> currentValues))
                {
                    // I've typically saw an average of about two values per key
                    currentValues = new List<TValue>(2);
                    // The list is stored before anything is added, so later items with the same
                    // key append to this same instance.
                    results[key] = currentValues;
                }

                currentValues.Add(valueSelector(item));
            }

            return results;
        }

        /// <summary>
        /// This is the flattening variant: each item contributes zero or more values to its key's
        /// list.
        /// </summary>
        [NotNull]
        [ContractAnnotation(@"items:null => halt")]
        public static IDictionary<TKey, List<TValue>> ToLookupMap<TKey, TValue, TItem>(
            [NotNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKey> keySelector,
            [NotNull] Func<TItem, IEnumerable<TValue>> valueSelector,
            [CanBeNull] IEqualityComparer<TKey> keyComparer)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items), $@"The {nameof(items)} parameter cannot be null.");
            }
            Guard.IsNotNull(keySelector, nameof(keySelector));
            Guard.IsNotNull(valueSelector, nameof(valueSelector));

            keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;

            IDictionary<TKey, List<TValue>> results = new Dictionary<TKey, List<TValue>>(keyComparer);

            foreach (TItem item in items)
            {
                var key = keySelector(item);
                if (!results.TryGetValue(key, out List<TValue> currentValues))
                {
                    // I've typically saw an average of about two values per key
                    currentValues = new List<TValue>(2);
                    results[key] = currentValues;
                }

                // The selector result passes through EmptyIfNull before AddRange. A key whose
                // items all yield nothing still has the empty list created above at this point.
                currentValues.AddRange(valueSelector(item).EmptyIfNull());
            }

            // Remove any entries that have no values (or an empty collection of values to keep).
            results.RemoveWhere(kvPair => kvPair.Value.IsNullOrEmpty());

            // After pruning, every remaining key has at least one value. For example, if key k
            // only ever receives empty collections, k is absent from the result.
            return results;
        }

        /// <summary>
        /// Keys are awaited one item at a time, so key selectors never run concurrently. There is
        /// no comparer parameter, so keys use default equality. Because the method is async, the
        /// null-items exception is carried by the returned Task rather than thrown at the call.
        /// </summary>
        [NotNull]
        [ContractAnnotation(@"items:null => halt")]
        public static async Task<IDictionary<TKey, List<TValue>>> ToLookupMapAsync<TKey, TValue, TItem>(
            [NotNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, Task<TKey>> keySelector,
            [NotNull] Func<TItem, TValue> valueSelector)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items), $@"The {nameof(items)} parameter cannot be null.");
            }
            Guard.IsNotNull(keySelector, nameof(keySelector));
            Guard.IsNotNull(valueSelector, nameof(valueSelector));

            IDictionary<TKey, List<TValue>> results = new Dictionary<TKey, List<TValue>>();

            foreach (TItem item in items)
            {
                // Awaiting inside the loop keeps bucket contents in input order, as in the
                // synchronous builders.
                var key = await keySelector(item);
                if (!results.TryGetValue(key, out List<TValue> currentValues))
                {
                    // I've typically saw an average of about two values per key
                    currentValues = new List<TValue>(2);
                    results[key] = currentValues;
                }

                currentValues.Add(valueSelector(item));
            }

            return results;
        }


        /// <summary>
        /// Keys are ordered by keyComparer, so enumerating the result visits keys in that order. A
        /// null sequence gives an empty sorted map, and in that case keySelector is not checked.
        /// </summary>
        [NotNull]
        public static SortedDictionary<TKey, List<TValue>> ToSortedLookupMap<TKey, TValue>(
            [CanBeNull] this IEnumerable<TValue> items,
            [NotNull] Func<TValue, TKey> keySelector,
            [NotNull] IComparer<TKey> keyComparer)
        {
            // The comparer is checked first because even the empty result for null input is built
            // with it.
            Guard.IsNotNull(keyComparer, nameof(keyComparer));

            if (items == null)
            {
                return new SortedDictionary<TKey, List<TValue>>(keyComparer);
            }

            Guard.IsNotNull(keySelector, nameof(keySelector));

            SortedDictionary<TKey, List<TValue>> results =
                new SortedDictionary<TKey, List<TValue>>(keyComparer);

            foreach (TValue item in items)
            {
                TKey key = keySelector(item);
                if (!results.TryGetValue(key, out List<TValue> currentValues))
                {
                    currentValues = new List<TValue>(2);
                    results[key] = currentValues;
                }

                currentValues.Add(item);
            }

            return results;
        }

        /// <summary>
        /// This is the identity form: each queue holds the original items.
        /// </summary>
        [NotNull]
        public static IDictionary<TKey, Queue<TItem>> ToLookupQueueMap<TKey, TItem>(
            [CanBeNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKey> keySelector)
            => items.ToLookupQueueMap(keySelector, v => v);

        /// <summary>
        /// Each key's queue dequeues its items in input order. For example, items (k,1),(k,2) give
        /// a queue that yields 1 and then 2. A null sequence yields an empty map.
        /// </summary>
        [NotNull]
        public static IDictionary<TKey, Queue<TValue>> ToLookupQueueMap<TKey, TValue, TItem>(
            [CanBeNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKey> keySelector,
            [NotNull] Func<TItem, TValue> valueSelector)
        {
            IDictionary<TKey, Queue<TValue>> results = new Dictionary<TKey, Queue<TValue>>();

            foreach (TItem item in items.EmptyIfNull())
            {
                var key = keySelector(item);
                // Unlike the list builders, the value is computed before the bucket lookup. Both
                // selectors still run exactly once per item.
                var value = valueSelector(item);
                if (!results.TryGetValue(key, out Queue<TValue> queue))
                {
                    queue = new Queue<TValue>();
                    results[key] = queue;
                }

                queue.Enqueue(value);
            }

            return results;
        }

        /// <summary>
        /// This is the identity form: inner lists hold the original items.
        /// </summary>
        [NotNull]
        public static IDictionary<TKeyA, IDictionary<TKeyB, List<TValue>>> ToFanMap<TKeyA, TKeyB, TValue>(
            [NotNull] this IEnumerable<TValue> items,
            [NotNull] Func<TValue, TKeyA> keyASelector,
            [NotNull] Func<TValue, TKeyB> keyBSelector)
        {
            return items.ToFanMap(keyASelector, keyBSelector, i => i);
        }

        /// <summary>
        /// Items are grouped first by keyA, then by keyB, with default equality at both levels.
        /// Example: (a,x,1),(a,y,2),(a,x,3) give {a:{x:[1,3], y:[2]}}.
        /// </summary>
        [NotNull]
        public static IDictionary<TKeyA, IDictionary<TKeyB, List<TValue>>> ToFanMap<TKeyA, TKeyB, TValue, TItem>(
            [NotNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKeyA> keyASelector,
            [NotNull] Func<TItem, TKeyB> keyBSelector,
            [NotNull] Func<TItem, TValue> valueSelector)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items), $@"The {nameof(items)} parameter cannot be null.");
            }

            Guard.IsNotNull(keyASelector, nameof(keyASelector));
            Guard.IsNotNull(keyBSelector, nameof(keyBSelector));
            Guard.IsNotNull(valueSelector, nameof(valueSelector));

            IDictionary<TKeyA, IDictionary<TKeyB, List<TValue>>> results =
                new Dictionary<TKeyA, IDictionary<TKeyB, List<TValue>>>();

            foreach (TItem item in items)
            {
                var keyA = keyASelector(item);
                var keyB = keyBSelector(item);
                var value = valueSelector(item);
                // The inner dictionary is created on the first item for keyA and reused for that
                // keyA afterwards.
                if (!results.TryGetValue(keyA, out IDictionary<TKeyB, List<TValue>> keyAStore))
                {
                    keyAStore = new Dictionary<TKeyB, List<TValue>>();
                    results[keyA] = keyAStore;
                }

                if (!keyAStore.TryGetValue(keyB, out List<TValue> currentValues))
                {
                    // I've typically saw an average of about two values per key
                    currentValues = new List<TValue>(2);
                    keyAStore[keyB] = currentValues;
                }

                currentValues.Add(value);
            }

            return results;
        }

        [ContractAnnotation(@"fanMap:null => null")]
        public static List<TValue> GetValuesOrNull<TKeyA, TKeyB, TValue>(
            [CanBeNull] this IDictionary<TKeyA, IDictionary<TKeyB, List<TValue>>> fanMap,
            TKeyA keyA,
            TKeyB keyB)
        {
            if (fanMap == null)
            {
                return null;
            }

            // Returns the stored list instance itself, so changes to it show up in the map. It
            // returns null when either key level is missing.
            return fanMap.TryGetValue(keyA, out IDictionary<TKeyB, List<TValue>> keyAStore)
                   && keyAStore.TryGetValue(keyB, out List<TValue> results)
                       ? results
                       : null;
        }

        [ContractAnnotation(@"fanMap:null => null; fanMap:notnull => notnull")]
        public static List<TValue> GetValues<TKeyA, TKeyB, TValue>(
            [CanBeNull] this IDictionary<TKeyA, IDictionary<TKeyB, List<TValue>>> fanMap,
            TKeyA keyA,
            TKeyB keyB,
            string errorMessage)
        {
            if (fanMap == null)
            {
                return null;
            }

            // A missing outer key and a missing inner key raise different messages, so the failing
            // level can be told apart. The caller's errorMessage is appended to both.
            if (!fanMap.TryGetValue(keyA, out IDictionary<TKeyB, List<TValue>> keyAStore))
            {
                throw new KeyNotFoundException($@"Could not find partial inner map for key-pair:({GetStringValueSafe(keyA)},{GetStringValueSafe(keyB)}), message:{errorMessage}");
            }

            // A present inner key mapped to a null list is treated the same as a missing one.
            // ToFanMap itself never stores null lists.
            if (!keyAStore.TryGetValue(keyB, out List<TValue> results) || results == null)
            {
                throw new KeyNotFoundException($@"Could not find values from inner map for key-pair:({GetStringValueSafe(keyA)},{GetStringValueSafe(keyB)}), message:{errorMessage}");
            }

            return results;
        }



        [ContractAnnotation(@"keys:null => null; keys:notnull => notnull")]
        public static IDictionary<TKey, int> ToCountMap<TKey>([CanBeNull] this IEnumerable<TKey> keys)
        {
            // Uses default equality for the keys.
            return keys.ToCountMap(EqualityComparer<TKey>.Default);
        }

        [ContractAnnotation(@"keys:null => null; keys:notnull => notnull")]
        public static IDictionary<TKey, int> ToCountMap<TKey>(
            [CanBeNull] this IEnumerable<TKey> keys,
            IEqualityComparer<TKey> equalityComparer)
        {
            // A null input returns null rather than an empty map, as the contract annotation
            // states.
            if (keys == null)
            {
                return null;
            }

            IDictionary<TKey, int> results = new Dictionary<TKey, int>(equalityComparer);
            foreach (var key in keys)
            {
                // The first time a key is seen its count is stored as 1, and continue skips the
                // increment. Example: ["a","b","a"] gives {a:2, b:1}.
                if (!results.TryGetValue(key, out int count))
                {
                    results[key] = 1;
                    continue;
                }
               
                results[key] = count + 1;
            }

            return results;
        }

        /// <summary>
        /// Duplicate values under the same key collapse into one entry, and both levels use default
        /// equality. The selectors are checked even when items is null; a null sequence then yields
        /// an empty map.
        /// </summary>
        [NotNull]
        public static Dictionary<TKey, HashSet<TValue>> ToSetMap<TKey, TValue, TItem>(
            [CanBeNull] this IEnumerable<TItem> items,
            [NotNull] Func<TItem, TKey> keySelector,
            [NotNull] Func<TItem, TValue> valueSelector)
        {
            Guard.IsNotNull(keySelector, nameof(keySelector));
            Guard.IsNotNull(valueSelector, nameof(valueSelector));

            Dictionary<TKey, HashSet<TValue>> map = new Dictionary<TKey, HashSet<TValue>>();

            foreach (TItem item in items.EmptyIfNull())
            {
                TKey key = keySelector(item);
                TValue value = valueSelector(item);
                if (!map.TryGetValue(key, out HashSet<TValue> set))
                {
                    set = new HashSet<TValue>();
                    map[key] = set;
                }

                // HashSet.Add returns false for a repeated value, and that result is ignored.
                set.Add(value);
            }

            return map;
        }


        /// <summary>
        /// Key text for the GetValues exception messages comes from
        /// CoreDictionaryGetExtensions.GetStringValueSafe.
        /// </summary>
        private static string GetStringValueSafe<TKey>(TKey key)
        {
            return CoreDictionaryGetExtensions.GetStringValueSafe(key);
        }
    }
}
