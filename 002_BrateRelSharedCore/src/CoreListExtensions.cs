/*
 * Extension methods that size, search, read, reorder, take items from and wrap lists and linked
 * lists. Mutating helpers fail fast through Guard on a null list, change the list in place and
 * hand back the removed item, returning default when nothing matched. Lookups answer null or empty
 * input with -1, default or an empty sequence instead. Pop, BackwardsEnumerate and the even and
 * odd index iterators are lazy, so their checks, reads and removals happen only as the caller
 * enumerates.
 */
using System;
using System.Collections.Generic;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Core.Collections;

namespace BrateRel.Shared.Core
{
   public static class CoreListExtensions
   {
      /// <summary>
      /// Ensures that the list has the passed in number of items as the initial capacity.
      /// </summary>
      [ContractAnnotation("list:null => halt")]
      public static void EnsureCapacity<TItem>([NotNull] this List<TItem> list, int count)
      {
         Guard.IsNotNull(list, nameof(list));
         // Capacity only grows. With capacity 4 and count 10 it becomes 10, and with capacity 16
         // it stays 16, so it never drops below Count.
         list.Capacity = Math.Max(list.Capacity, count);
      }

      /// <summary>
      /// Ensures that the list has the current item count plus the additional count as the inintial capacity.
      /// </summary>
      [ContractAnnotation("list:null => halt")]
      public static void EnsureAdditionalCapacity<TItem>([NotNull] this List<TItem> list, int additionalCount)
      {
         Guard.IsNotNull(list, nameof(list));
         // The target is the current Count plus the extra: 3 items and additionalCount 5 ask for
         // at least 8.
         EnsureCapacity(list, list.Count + additionalCount);
      }
      
      public static int IndexOf<TItem>([CanBeNull] this IList<TItem> items, [NotNull] Func<TItem, bool> selectorFunction)
      {
         // The empty case returns -1 before the selector check, so a null selector is only caught
         // on a list that has items.
         if (items.IsNullOrEmpty())
         {
            return -1;
         }
         Guard.IsNotNull(selectorFunction, nameof(selectorFunction));
         int itemCount = items.Count;
         // The first match wins, and -1 means no item matched.
         for (int i = 0; i < itemCount; ++i)
         {
            if (selectorFunction(items[i]))
            {
               return i;
            }
         }
         return -1;
      }

      public static IEnumerable<TItem> Pop<TItem>([NotNull] this IList<TItem> items, int count)
      {
         // These Guard checks, like the removals, run on the first MoveNext. For a, b, c, d, fully
         // enumerating Pop(2) yields a, b and leaves c, d, but stopping after one item removes
         // only a.
         Guard.IsNotNull(items, nameof(items));
         Guard.IsGreaterThanOrEqualTo(items.Count, count, nameof(count));
         for (int i=0; i<count; i++)
         {
            TItem item = items[0];
            items.RemoveAt(0);
            yield return item;
         }
      }
      
      [ContractAnnotation("items:null => halt; predicate:null => halt")]
      public static T RemoveFirst<T>([NotNull] this IList<T> items, [NotNull] Func<T, bool> predicate)
      {
         Guard.IsNotNull(items, nameof(items));
         // The method returns straight after RemoveAt, so the loop never continues over the
         // shifted list. Default is returned when nothing matches, which a caller cannot tell
         // apart from a matched default value.
         for (int i = 0; i < items.Count; ++i)
         {
            if (predicate(items[i]))
            {
               T value = items[i];
               items.RemoveAt(i);
               return value;
            }
         }

         return default(T);
      }
      
      [ContractAnnotation("items:null => halt; predicate:null => halt")]
      public static T RemoveFirst<T>([NotNull] this LinkedList<T> items, [NotNull] Func<T, bool> predicate)
      {
         Guard.IsNotNull(items, nameof(items));
         // The method returns immediately after Remove, so node.Next is never read from a detached
         // node.
         for (LinkedListNode<T> node = items.First; node != null; node = node.Next)
         {
            if (predicate(node.Value))
            {
               T value = node.Value;
               items.Remove(node);
               return value;
            }
         }

         return default(T);
      }
      
      public static TValue LastItem<TValue>([CanBeNull] this IList<TValue> items)
      {
         // A null or empty list gives default(TValue).
         return items.IsNotNullOrEmpty() ? items[items.Count - 1] : default(TValue);
      }

      [ContractAnnotation("items:null => halt")]
      public static TValue LastItemOrDefault<TValue>([NotNull] this IList<TValue> items, TValue defaultValue)
      {
         // With no guard, a null list fails at this Count read, and an empty one returns
         // defaultValue.
         int count = items.Count;
         return count == 0 ? defaultValue : items[count - 1];
      }

      public static TValue PopLastItem<TValue>([CanBeNull] this IList<TValue> items)
      {
         if (items.IsNullOrEmpty())
         {
            return default(TValue);
         }
         // The last index: for 5 items it is 4.
         int lastIndex = items.Count - 1;
         // Taking from the end means no later items have to shift.
         TValue value = items[lastIndex];
         items.RemoveAt(lastIndex);
         return value;
      }
      
      [ContractAnnotation("items:null => halt")]
      public static T GetAndRemoveAt<T>([NotNull] this List<T> items, int index)
      {
         Guard.IsNotNull(items, nameof(items));
         // An out-of-range index throws from the List indexer before anything is removed.
         T value = items[index];
         items.RemoveAt(index);
         return value;
      }
      
      public static void MoveItemToFront<T>([NotNull] this IList<T> collection, T item)
      {
         if (collection == null)
         {
            throw new ArgumentNullException(nameof(collection));
         }
         // IList.Remove drops only the first occurrence. Moving c in a, b, a, c gives c, a, b, a,
         // and moving a leaves a, b, a, c. If item is absent, the list stays unchanged and
         // ArgumentException is thrown.
         if (!collection.Remove(item))
         {
            throw new ArgumentException("List contains no occurrences of item: " + item + ".", nameof(item));
         }
         collection.Insert(0, item);
      }      
      
      [NotNull]
      public static IEnumerable<TItem> BackwardsEnumerate<TItem>([CanBeNull] this IList<TItem> toEnumerate)
      {
         if (toEnumerate.IsNullOrEmpty())
         {
            yield break;
         }
         // Count is read when enumeration starts, so items added after that are not visited.
         int lastIndex = toEnumerate.Count - 1;
         for (int i = lastIndex; i >= 0; i--)
         {
            yield return toEnumerate[i];
         }
      }
      
      public static TValue GetValueOrDefault<TValue>([CanBeNull] this IList<TValue> values, int index)
      {
         return GetValueOrDefault(values, index, default(TValue));
      }

      public static TValue GetValueOrDefault<TValue>([CanBeNull] this IList<TValue> values, int index, TValue defaultValue)
      {
         // Negative or too-large indexes give defaultValue. With 3 items, index 3 or -1 returns
         // it, and index 2 returns the last item.
         if (values.IsNullOrEmpty() || index < 0 || values.Count <= index)
         {
            return defaultValue;
         }
         return values[index];
      }

      public static void AddRange<TValue>([NotNull] this IList<TValue> values, [NotNull] IEnumerable<TValue> toAdd)
      {
         Guard.IsNotNull(values, nameof(values));
         Guard.IsNotNull(toAdd, nameof(toAdd));

         // A List<TValue> uses its own AddRange, and any other IList gets one Add per item.
         var list = values as List<TValue>;
         if (list != null)
         {
            list.AddRange(toAdd);
         }
         else
         {
            foreach (var value in toAdd)
            {
               values.Add(value);
            }
         }
      }

      public static void Swap<TValue>([NotNull] this IList<TValue> values, int indexA, int indexB)
      {
         Guard.IsNotNull(values, nameof(values));
         Guard.IsGreaterThan(values.Count, indexA, nameof(indexA));
         Guard.IsGreaterThan(values.Count, indexB, nameof(indexB));
         // Swapping an index with itself leaves the list unchanged.
         TValue value = values[indexA];
         values[indexA] = values[indexB];
         values[indexB] = value;
      }

      public static void ShuffleList<T>([CanBeNull] this IList<T> items, Random random)
      {
         if (items.IsNullOrEmpty())
         {
            return;
         }
         int count = items.Count;
         // Makes two full passes. On each, every position i1 swaps with a position i0 drawn from 0
         // to count - 1 by random.Next, which may be i1 itself. A Random built with the same seed
         // gives the same order.
         for (int i2 = 0; i2 < 2; ++i2)
         {
            for (int i1 = 0; i1 < count; ++i1)
            {
               T obj = items[i1];
               int i0 = random.Next(0, count);
               items[i1] = items[i0];
               items[i0] = obj;
            }
         }
      }
      
      [ContractAnnotation("items:null => null; items:notnull => notnull")]
      public static IList<T> SubList<T>([CanBeNull] this IList<T> items, int startIndex, int endIndex)
      {
         if (items == null)
         {
            return null;
         }
         // A null list passes through as null. Otherwise items and both bounds go to a new
         // SubListWrapper.
         return new SubListWrapper<T>(items, startIndex, endIndex);
      }

      [ContractAnnotation("sourceList:null => null; sourceList:notnull => notnull")]
      public static IList<TValue?> AsNullableList<TValue>([CanBeNull] this IList<TValue> sourceList)
         where TValue : struct
      {
         if (sourceList == null)
         {
            return null;
         }
         // A null list passes through as null. Otherwise the list is handed to a
         // NullableListWrapper.
         return new NullableListWrapper<TValue>(sourceList);
      }
      
      /// <summary>
      /// Gets all of the items with an even index (starting at 0)
      /// </summary>
      [NotNull]
      public static IEnumerable<TItem> GetEvenIndexedElements<TItem>([CanBeNull] this IList<TItem> itemList)
      {
         if (itemList == null)
         {
            yield break;
         }
         // Count is read once when enumeration begins. With 5 items this yields indexes 0, 2 and
         // 4.
         for (int i = 0, count = itemList.Count; i < count; i+=2)
         {
            yield return itemList[i];
         }
      }
      
      /// <summary>
      /// Gets all of the items with an odd index (starting at 1)
      /// </summary>
      [NotNull]
      public static IEnumerable<TItem> GetOddIndexedElements<TItem>([CanBeNull] this IList<TItem> itemList)
      {
         if (itemList == null)
         {
            yield break;
         }
         // With 5 items this yields indexes 1 and 3, and with 1 item it yields nothing.
         for (int i = 1, count = itemList.Count; i < count; i+=2)
         {
            yield return itemList[i];
         }
      }

   }
}
