/*
 * Helpers over read-only dictionaries: a lookup that answers a null dictionary or a missing key
 * with a default, and an inversion that builds a new value-to-key dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
   public static class ReadOnlyDictionaryExtensions
   {
      public static TValue TryReadValueOrDefault<TKey, TValue>([CanBeNull] this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
      {
         return TryReadValueOrDefault<TKey, TValue>(dictionary, key, default(TValue));
      }

      public static TValue TryReadValueOrDefault<TKey, TValue>([CanBeNull] this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
      {
         if (dictionary == null)
         {
            return defaultValue;
         }
         // A key that is present but mapped to default(TValue) returns that stored value, not
         // defaultValue.
         if (dictionary.TryGetValue(key, out TValue currentValue))
         {
            return currentValue;
         }
         return defaultValue;
      }
      
      [ContractAnnotation("null => null; notnull => notnull")]
      public static IReadOnlyDictionary<TValue, TKey> ReverseDictionary<TKey, TValue>([CanBeNull] this IReadOnlyDictionary<TKey, TValue> dictionary)
      {
         if (dictionary == null)
         {
            return null;
         }
         var resultDictionary = new Dictionary<TValue, TKey>(dictionary.Count);
         dictionary.ForEach((kvPair) =>
         {
            // The indexer overwrites instead of throwing, so when two keys share a value the one
            // written later wins. A null value throws, since Dictionary rejects null keys.
            resultDictionary[kvPair.Value] = kvPair.Key;

         });

         return new ReadOnlyDictionary<TValue, TKey>(resultDictionary);
      }
   }
}
