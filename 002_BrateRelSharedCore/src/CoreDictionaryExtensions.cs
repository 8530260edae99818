/*
 * Extension methods for building, copying, merging, pruning and comparing dictionaries.
 * ToDictionaryWithDupes and the AddRange overloads write through the indexer, so a repeated key
 * keeps the last value instead of throwing. AddSafe uses Add and rethrows a duplicate with a
 * message naming the key, both values and the call site. Many methods accept a null receiver and
 * then return null or an empty result, or do nothing, while arguments marked not-null are checked
 * before use. Key text for messages comes from CoreDictionaryGetExtensions.GetStringValueSafe.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class CoreDictionaryExtensions
    {
        /// <summary>
        /// Copies the key set into a new dictionary but wraps each list in a ReadOnlyCollection
        /// view rather than copying it. Later edits to a source list therefore show through, while
        /// keys added to the source afterwards do not.
        /// </summary>
        [ContractAnnotation("dictionary:null => null; dictionary:notnull => notnull")]
        public static IReadOnlyDictionary<TKey, IReadOnlyList<TValue>> ToReadOnly<TKey, TValue>(
            [CanBeNull]
            this IDictionary<TKey, List<TValue>> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            // Sized to the source count because exactly one entry is written per source key.
            var holder = new Dictionary<TKey, IReadOnlyList<TValue>>(dictionary.Count);
            foreach (var pair in dictionary)
            {
                var key = pair.Key;
                holder[key] = new ReadOnlyCollection<TValue>(dictionary[key]);
            }

            return new ReadOnlyDictionary<TKey, IReadOnlyList<TValue>>(holder);
        }

        /// <summary>
        /// Identity-value overload: each item becomes the value under its own selected key, by
        /// delegating to the selector overload below.
        /// </summary>
        [NotNull]
        [ContractAnnotation("source:null => halt")]
        public static Dictionary<TKey, TSource> ToDictionaryWithDupes<TSource, TKey>(
            [NotNull]
            this IEnumerable<TSource> source,
            [NotNull]
            Func<TSource, TKey> keySelector,
            IEqualityComparer<TKey> equalityComparer = null)
        {
            return source.ToDictionaryWithDupes(keySelector, x => x, equalityComparer);
        }

        /// <summary>
        /// Unlike Enumerable.ToDictionary, a repeated key does not throw; each later item
        /// overwrites the earlier one, so keys a, b, a with values 1, 2, 3 give {a:3, b:2}. A null
        /// comparer makes the dictionary use the key type's default comparer.
        /// </summary>
        [NotNull]
        [ContractAnnotation("source:null => halt")]
        public static Dictionary<TKey, TValue> ToDictionaryWithDupes<TSource, TKey, TValue>(
            [NotNull]
            this IEnumerable<TSource> source,
            [NotNull]
            Func<TSource, TKey> keySelector,
            [NotNull]
            Func<TSource, TValue> valueSelector,
            IEqualityComparer<TKey> equalityComparer = null)
        {
            source.IsNotNull(nameof(source));
            keySelector.IsNotNull(nameof(keySelector));
            valueSelector.IsNotNull(nameof(valueSelector));

            Dictionary<TKey, TValue> holder;
            // Only non-generic ICollection sources are presized from their Count; other sequences
            // grow as items are added, so the source is not enumerated twice.
            if (source is System.Collections.ICollection collection)
            {
                holder = new Dictionary<TKey, TValue>(collection.Count, equalityComparer);
            }
            else
            {
                holder = new Dictionary<TKey, TValue>(equalityComparer);
            }

            foreach (var item in source)
            {
                var key = keySelector(item);
                // Indexer assignment, not Add, is what makes the last item win on a duplicate key.
                holder[key] = valueSelector(item);
            }

            return holder;
        }

        /// <summary>
        ///     Reverses the dictionary
        /// </summary>
        [NotNull]
        public static IDictionary<TValue, TKey> ReverseMap<TKey, TValue>([CanBeNull] this IDictionary<TKey, TValue> map)
        {
            // Created before the null check so that a null map yields an empty dictionary rather
            // than null.
            var reversed = new Dictionary<TValue, TKey>();

            if (map == null)
            {
                return reversed;
            }

            foreach (var pair in map)
            {
                // Values become keys; when two keys share a value, the pair enumerated last wins,
                // so {1:"x", 2:"x"} reverses to a single "x" entry holding whichever key came
                // later.
                reversed[pair.Value] = pair.Key;
            }

            return reversed;
        }

        /// <summary>
        /// Shallow copy: keys and values are shared with the source, and the new dictionary uses
        /// the default key comparer rather than the source's comparer.
        /// </summary>
        [NotNull]
        public static Dictionary<TKey, TValue> CloneDictionary<TKey, TValue>([NotNull] this Dictionary<TKey, TValue> map)
        {
            return map.ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// Copies two levels: each inner dictionary is cloned through the overload above, so
        /// editing an inner dictionary of the clone leaves the source untouched, while the inner
        /// values stay shared.
        /// </summary>
        [NotNull]
        public static Dictionary<TKey, Dictionary<TSubKey, TValue>> CloneDictionary<TKey, TSubKey, TValue>(
            [NotNull]
            this Dictionary<TKey, Dictionary<TSubKey, TValue>> map)
        {
            return map.ToDictionary(p => p.Key, p => p.Value.CloneDictionary());
        }

        /// <summary>
        /// Uses Add, so a duplicate key still fails. The rethrown ArgumentException keeps the
        /// original as its inner exception and adds the key, both values, the optional formatted
        /// message and the caller's member, file and line, which the compiler fills in.
        /// </summary>
        [StringFormatMethod("message")]
        public static void AddSafe<TKey, TValue>(
            [NotNull]
            this IDictionary<TKey, TValue> dictionary,
            TKey key,
            TValue value,
            string message = null,
            object formatArg1 = null,
            object formatArg2 = null,
            object formatArg3 = null,
            [CallerMemberName]
            string caller = null,
            [CallerFilePath]
            string callerSourceFile = null,
            [CallerLineNumber]
            int callerLine = -1)
        {
            try
            {
                dictionary.Add(key, value);
            }
            catch (ArgumentException e)
            {
                var e2Message =
                    $"The key:{GetStringValueSafe(key)} already exists. Value added:{GetStringValueSafe(value)}  Existing value:{GetStringValueSafe(dictionary[key])}";

                if (!string.IsNullOrWhiteSpace(message))
                {
                    // The message is a composite format string taking up to three arguments, {0}
                    // to {2}; it is appended only when it has visible text.
                    e2Message += "  -- " + string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                e2Message += $"  -- Caller: {caller} at {callerSourceFile} line {callerLine}";
                throw new ArgumentException(e2Message, e);
            }
        }

        /// <summary>
        /// Merges items into the dictionary in place and returns the same instance for chaining,
        /// overwriting existing keys rather than rejecting them. With a null dictionary or null
        /// items nothing changes and the dictionary, possibly null, is returned.
        /// </summary>
        [ContractAnnotation("dictionary:null => null; dictionary:notnull => notnull")]
        public static IDictionary<TKey, TValue> AddRange<TKey, TValue>(
            [CanBeNull]
            this IDictionary<TKey, TValue> dictionary,
            [CanBeNull]
            IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            if (dictionary == null || items == null)
            {
                return dictionary;
            }

            foreach (var item in items)
            {
                dictionary[item.Key] = item.Value;
            }

            return dictionary;
        }

        public static void AddRange<TKey, TValue>(
            [CanBeNull]
            this IDictionary<TKey, TValue> dictionary,
            [CanBeNull]
            IEnumerable<TValue> items,
            [NotNull]
            Func<TValue, TKey> keySelector)
        {
            if (dictionary == null || items == null)
            {
                return;
            }

            // Checked only after the null guards, so a null dictionary or null items returns
            // before the selector is examined.
            keySelector.IsNotNull(nameof(keySelector));

            foreach (var item in items)
            {
                var key = keySelector(item);
                dictionary[key] = item;
            }
        }

        /// <summary>
        /// Projects each item into a key and a value; both selectors run once per item, key first.
        /// </summary>
        public static void AddRange<TKey, TValue, TOther>(
            [CanBeNull]
            this IDictionary<TKey, TValue> dictionary,
            [CanBeNull]
            IEnumerable<TOther> items,
            [NotNull]
            Func<TOther, TKey> keySelector,
            [NotNull]
            Func<TOther, TValue> valueSelector)
        {
            if (dictionary == null || items == null)
            {
                return;
            }

            keySelector.IsNotNull(nameof(keySelector));
            valueSelector.IsNotNull(nameof(valueSelector));

            foreach (var item in items)
            {
                var key = keySelector(item);
                var value = valueSelector(item);
                dictionary[key] = value;
            }
        }

        public static void RemoveWhere<TKey, TValue>(
            [CanBeNull]
            this IDictionary<TKey, TValue> map,
            [NotNull]
            Func<KeyValuePair<TKey, TValue>, bool> selector)
        {
            if (map == null)
            {
                return;
            }

            selector.IsNotNull(nameof(selector));

            // Matching keys are gathered first and removed afterwards, because removing from a
            // dictionary while enumerating it invalidates the enumerator.
            var keysHolder = new List<TKey>(2);
            keysHolder.AddRange(from pair in map where selector(pair) select pair.Key);

            keysHolder.ForEach(x => map.Remove(x));
        }

        public static void RemoveKeys<TKey, TValue>(
            [CanBeNull]
            this IDictionary<TKey, TValue> map,
            [CanBeNull]
            ICollection<TKey> keysToRemove)
        {
            if (map.IsNullOrEmpty() || keysToRemove.IsNullOrEmpty())
            {
                return;
            }

            // Keys absent from the map are passed over, since Remove simply returns false for
            // them.
            keysToRemove.ForEach(x => map.Remove(x));
        }

        /// <summary>
        /// Orders pairs by key and, on a key tie, by value; a null comparer falls back to
        /// Comparer.Default for that type. Example: (1,"b") against (1,"a") ties on the key, then
        /// "b" compares after "a", so the first pair sorts later.
        /// </summary>
        public static System.Collections.Generic.IComparer<KeyValuePair<TKey, TValue>> GetKeyValuePairComparer<TKey, TValue>(System.Collections.Generic.IComparer<TKey> keyComparer = null, System.Collections.Generic.IComparer<TValue> valueComparer = null)
        {
            if(keyComparer == null)
            {
                keyComparer = Comparer<TKey>.Default;
            }

            if(valueComparer == null)
            {
                valueComparer = Comparer<TValue>.Default;
            }

            return Comparer<KeyValuePair<TKey, TValue>>.Create((left, right) =>
            {
                var result = keyComparer.Compare(left.Key, right.Key);
                if (result == 0)
                {
                    result = valueComparer.Compare(left.Value, right.Value);
                }

                return result;
            });
        }

        /// <summary>
        ///     Determines whether a dictionary contains the same keys and same values
        /// </summary>
        public static bool AreExactlyEqual<TKey, TValue>(
            [CanBeNull]
            this IDictionary<TKey, TValue> dictionary,
            [CanBeNull]
            IReadOnlyDictionary<TKey, TValue> other)
        {
            // The same reference, including both being null, counts as equal.
            if (ReferenceEquals(dictionary, other))
            {
                return true;
            }

            if (dictionary == null || other == null)
            {
                return false;
            }

            // Equal counts plus every key of other being found in dictionary mean the key sets
            // match, so no reverse pass is needed.
            if (dictionary.Count != other.Count)
            {
                return false;
            }

            foreach (var pair in other)
            {
                if (!dictionary.TryGetValue(pair.Key, out var value))
                {
                    return false;
                }

                // object.Equals defers to the value's own Equals, so values without an override,
                // such as nested lists, match only when they are the same instance.
                if (!Equals(value, pair.Value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares keys only, so the two value types may differ. It applies the same
        /// count-then-containment test as AreExactlyEqual, letting a map of ints be checked against
        /// a map of strings.
        /// </summary>
        public static bool KeySetsAreEqual<TKey, TValue1, TValue2>(
            [CanBeNull]
            this IDictionary<TKey, TValue1> dictionary,
            [CanBeNull]
            IReadOnlyDictionary<TKey, TValue2> other)
        {
            if (ReferenceEquals(dictionary, other))
            {
                return true;
            }

            if (dictionary == null || other == null)
            {
                return false;
            }

            if (dictionary.Count != other.Count)
            {
                return false;
            }

            foreach (var otherKey in other.Keys)
            {
                if (!dictionary.ContainsKey(otherKey))
                {
                    return false;
                }
            }

            return true;
        }

        private static string GetStringValueSafe<TKey>(TKey key)
        {
            return CoreDictionaryGetExtensions.GetStringValueSafe(key);
        }
    }
}
