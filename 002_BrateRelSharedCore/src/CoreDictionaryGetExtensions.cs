/*
 * Lookup helpers for dictionaries and sequences of key-value pairs: fetch-or-create,
 * fetch-or-default, fetch-or-throw and multi-key selection. The IEnumerable-based methods test for
 * IDictionary first and IReadOnlyDictionary second and do not scan other sequences. A plain list
 * of pairs therefore yields the default, or, in GetValue, an ArgumentException. Failure messages
 * render keys through GetStringValueSafe, which CoreDictionaryExtensions also calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class CoreDictionaryGetExtensions
    {
        /// <summary>
        /// Runs the generator only on a miss and stores its result. Later calls with the same key
        /// return that stored value without calling the generator again.
        /// </summary>
        public static TValue GetOrAddValue<TKey, TValue>([NotNull] this IDictionary<TKey, TValue> map, TKey key, [NotNull] Func<TValue> valueGenerator)
        {
            map.IsNotNull(nameof(map));
            (key == null).IsFalse(nameof(key));
            valueGenerator.IsNotNull(nameof(valueGenerator));

            if (!map.TryGetValue(key, out TValue value))
            {
                map[key] = value = valueGenerator();
            }

            return value;
        }

        public static TValue TryGetValueOrDefault<TKey, TValue>(
            [CanBeNull] this IDictionary<TKey, TValue> dictionary,
            TKey key)
        {
            // Routes through the IEnumerable overload, which takes its IDictionary branch for this
            // receiver.
            return TryGetAValueOrDefault(dictionary, key, default(TValue));
        }

        public static TValue TryGetValueOrDefault<TKey, TValue>(
            [CanBeNull] this IDictionary<TKey, TValue> dictionary,
            TKey key, 
            TValue defaultValue)
        {
            if (dictionary == null)
            {
                return defaultValue;
            }

            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            return defaultValue;
        }

        public static TValue TryGetAValueOrDefault<TKey, TValue>(
            [CanBeNull] this IEnumerable<KeyValuePair<TKey, TValue>> dictionary,
            TKey key)
        {
            return TryGetAValueOrDefault(dictionary, key, default(TValue));
        }

        public static TValue TryGetAValueOrDefault<TKey, TValue>(
            [CanBeNull] this IEnumerable<KeyValuePair<TKey, TValue>> dictionary,
            TKey key,
            TValue defaultValue)
        {
            if (dictionary == null)
            {
                return defaultValue;
            }
            // Types such as Dictionary implement both interfaces and take this first branch. A
            // sequence implementing neither, like a List of pairs, is not searched, and
            // defaultValue is returned even when the key is in it.
            if (dictionary is IDictionary<TKey, TValue> asIDictionary)
            {
                if (asIDictionary.TryGetValue(key, out var valueIDictionary))
                {
                    return valueIDictionary;
                }
            }
            else if (dictionary is IReadOnlyDictionary<TKey, TValue> asIReadOnlyDictionary)
            {
                if (asIReadOnlyDictionary.TryGetValue(key, out var valueIReadOnlyDictionary))
                {
                    return valueIReadOnlyDictionary;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the value or throws KeyNotFoundException naming the key, the formatted message
        /// and the caller's member, file and line, which the compiler fills in. A receiver that is
        /// neither dictionary interface throws ArgumentException instead, whether or not the key is
        /// present.
        /// </summary>
        [StringFormatMethod("message")]
        public static TValue GetValue<TKey, TValue>([NotNull] this IEnumerable<KeyValuePair<TKey, TValue>> dictionary, TKey key,
            string message, object formatArg1 = null, object formatArg2 = null, object formatArg3 = null, [CallerMemberName] string caller = null, [CallerFilePath] string callerSourceFile = null, [CallerLineNumber] int callerLine = -1)
        {
            dictionary.IsNotNull(nameof(dictionary));
            if (dictionary is IDictionary<TKey, TValue> asIDictionary)
            {
                if (!asIDictionary.TryGetValue(key, out TValue value))
                {
                    // Blank messages skip formatting and appear in the exception text unchanged.
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        message = string.Format(message, formatArg1, formatArg2, formatArg3);
                    }

                    throw new KeyNotFoundException($"Could not find value for key:{GetStringValueSafe(key)}, message:{message}, Caller: {caller} at {callerSourceFile} line {callerLine}");
                }
                return value;
            }
            else if (dictionary is IReadOnlyDictionary<TKey, TValue> asIReadOnlDictionary)
            {
                if (!asIReadOnlDictionary.TryGetValue(key, out TValue value))
                {
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        message = string.Format(message, formatArg1, formatArg2, formatArg3);
                    }

                    throw new KeyNotFoundException(
                        $"Could not find value for key:{GetStringValueSafe(key)}, " +
                        $"message:{message}, Caller: {caller} at {callerSourceFile} line {callerLine}");
                }
                return value;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(message))
                {
                    message = string.Format(message, formatArg1, formatArg2, formatArg3);
                }

                message = $"The supplied dictionary does not implement a typical dictionary interface of IDictionary<TKey,TValue> or IReadOnlyDictionary<TKey, TValue>. message:{message} key:{GetStringValueSafe(key)} Caller: {caller} at {callerSourceFile} line {callerLine}";
                throw new ArgumentException(message, nameof(dictionary));
            }
        }

        /// <summary>
        /// The function receives the missing key, and its result is returned but not stored, unlike
        /// GetOrAddValue; it is also used when the dictionary itself is null.
        /// </summary>
        public static TValue TryGetValueOrDefaultFromFunction<TKey, TValue>(
            [CanBeNull] this IDictionary<TKey, TValue> dictionary,
            TKey key,
            [NotNull] Func<TKey, TValue> getDefaultValueFunction)
        {
            // Checked first, so a null function throws even when the key would have been found.
            getDefaultValueFunction.IsNotNull(nameof(getDefaultValueFunction));

            if (dictionary == null)
            {
                return getDefaultValueFunction(key);
            }

            if (!dictionary.TryGetValue(key, out var value))
            {
                value = getDefaultValueFunction(key);
            }

            return value;
        }

        /// <summary> Selects the specified values (as listed in keys) from the specified map. </summary>
        /// <typeparam name="TKey"> The type of the keys. </typeparam>
        /// <typeparam name="TValue"> The type of the values. </typeparam>
        /// <param name="map"> The map. </param>
        /// <param name="keys"> The keys. </param>
        [NotNull]
        public static IEnumerable<TValue> SelectValues<TKey, TValue>([CanBeNull] this IDictionary<TKey, TValue> map, [CanBeNull] IEnumerable<TKey> keys)
        {
            // As an iterator, this body runs only when the result is enumerated, so the null-map
            // check and the lookups are deferred. Keys missing from the map are skipped, output
            // follows the order of keys, and a repeated key yields its value again.
            if (map == null)
            {
                yield break;
            }

            foreach (var key in keys.EmptyIfNull())
            {
                if (map.TryGetValue(key, out var value))
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Turns a key or value into readable text for messages. It returns "NULL" for null and
        /// separate labels for empty and whitespace-only strings. It returns "(ToString error)"
        /// when the value's ToString throws, so a throwing ToString does not break message
        /// building.
        /// </summary>
        [NotNull]
        internal static string GetStringValueSafe<TKey>(TKey key)
        {
            try
            {
                if (ReferenceEquals(key, null))
                {
                    return "NULL";
                }

                if (!(key is string stringKey))
                {
                    return key.ToString();
                }

                // Tested before the whitespace check because IsNullOrWhiteSpace is also true for
                // the empty string and would hide this label.
                if (string.Empty.Equals(stringKey))
                {
                    return "EMPTY-STRING";
                }

                if (string.IsNullOrWhiteSpace(stringKey))
                {
                    return "WHITE-SPACE";
                }

                return stringKey;
            }
            catch (Exception)
            {
                return "(ToString error)";
            }
        }
    }
}
