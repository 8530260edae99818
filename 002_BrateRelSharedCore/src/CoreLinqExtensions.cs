/*
 * Static extension helpers over sequences that drop nulls, NaN values, blank strings and early
 * dates, project with a running index, pick the first matching or largest item, and filter out
 * chosen items. The methods written with yield return are lazy: their null checks, Guard calls and
 * predicates run only once a caller starts enumerating. The methods that return a LINQ chain or a
 * single value check their arguments at call time. WhereWithIndex, SelectNonNullItems, Exclude,
 * NotAny and FirstValue answer a null source with an empty sequence, true or default.
 * WhereIsNotNull, FirstMaxByOrDefault, SelectNonNull and the SelectOnlyValid helpers do not guard
 * a null source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
   public static class CoreLinqExtensions
   {
      public static IEnumerable<TItem> WhereIsNotNull<TItem>([NotNull] this IEnumerable<TItem> items)
         where TItem : class
      {
         // A null items fails here, on the first MoveNext rather than at the call, because the
         // method is an iterator.
         foreach (TItem item in items)
         {
            if (item != null)
            {
               yield return item;
            }
         }
      }

      [NotNull]
      public static IEnumerable<TItem> WhereWithIndex<TItem>([CanBeNull] this IEnumerable<TItem> items, [NotNull] Func<TItem, int, bool> predicate)
      {
         // Because this is an iterator, a null items gives an empty sequence, and a null predicate
         // is caught only when enumeration begins.
         if (items == null)
         {
            yield break;
         }
         Guard.IsNotNull(predicate, nameof(predicate));
         // Lists are walked by index, with the count read once up front, while other sequences use
         // foreach with a hand-kept counter. Either way the index is the item's position in the
         // source, not in the output: for a, b, c with (x, i) => i % 2 == 0 the result is a, c.
         var asList = items as IList<TItem>;
         if (asList != null)
         {
            int count = asList.Count;
            for (int i = 0; i < count; i++)
            {
               TItem item = asList[i];
               if (predicate(item, i))
               {
                  yield return item;
               }
            }
         }
         else
         {
            int i = 0;
            foreach (TItem item in items)
            {
               if (predicate(item, i))
               {
                  yield return item;
               }
                  
               i++;
            }
         }

      }

      public static IEnumerable<TSelection> SelectNonNull<TSource, TSelection>(this IEnumerable<TSource> enumerable, Func<TSource, TSelection?> selector)
         where TSelection : struct
      {
         // The selector runs once in Where and again in Select for each kept element, so it is
         // called twice per element that passes.
         return enumerable.Where(element => selector(element) != null).Select(element => selector(element).Value);
      }
      

      public static IEnumerable<TSelection> SelectNonNullItems<TSource, TSelection>([CanBeNull] this IEnumerable<TSource> enumerable, [NotNull] Func<TSource, TSelection> selector)
         where TSelection : class
      {
         if (enumerable == null)
         {
            yield break;
         }
         Guard.IsNotNull(selector, nameof(selector));
         foreach (TSource item in enumerable)
         {
            // Null source items are skipped before selector runs, so selector never receives null,
            // and a null result from selector is dropped too.
            if (item != null)
            {
               TSelection value = selector(item);
               if (value != null)
               {
                  yield return value;
               }
            }
         }
      }
      
      public static IEnumerable<double> SelectOnlyValidDouble(this IEnumerable<double?> enumerable)
      {
         // Null entries and NaN are dropped, while the infinities pass because IsNaN is false for
         // them.
         return enumerable.Where(element => element.HasValue && !double.IsNaN(element.Value)).Select(element => element.Value);
      }
      
      public static IEnumerable<DateTime> SelectOnlyValidDateTime(this IEnumerable<DateTime?> enumerable)
      {
         // A date is kept only when its year is above 1991: any value in 1991 is dropped and one
         // in 1992 is kept. Null entries are dropped as well.
         return enumerable.Where(element => element.HasValue && element.Value.Year > 1991).Select(element => element.Value);
      }

      public static IEnumerable<string> SelectOnlyValidString(this IEnumerable<string> enumerable)
      {
         // Drops null, empty and whitespace-only strings such as " ". The trailing Select passes
         // each kept string through unchanged.
         return enumerable.Where(element => !string.IsNullOrWhiteSpace(element)).Select(element => element);
      }

      [StringFormatMethod("formatMessage")]
      public static TValue FirstValue<TValue>(this IEnumerable<TValue> values, string formatMessage, params object[] args)
      {
         // Passes a match-anything selector, so this returns the first element and throws when the
         // sequence is empty.
         return FirstValue(values, x => true, formatMessage, args);
      }
      
      [StringFormatMethod("formatMessage")]
      public static TValue FirstValue<TValue>(this IEnumerable<TValue> values, Func<TValue, bool> selector, string formatMessage, params object[] args)
      {
         // A null sequence returns default, but an empty or non-matching one reaches the throws
         // below.
         if (values == null)
         {
            return default(TValue);
         }
         Guard.IsNotNull(selector, nameof(selector));
         foreach (TValue value in values)
         {
            if (selector(value))
            {
               return value;
            }
         }

         // With a blank formatMessage, args is ignored. Otherwise the formatted text is appended
         // directly after the fixed sentence, with no separator.
         if (string.IsNullOrWhiteSpace(formatMessage))
         {
            throw new ArgumentOutOfRangeException(nameof(values), "No object in the values collection matched the selector.");
         }

         throw new ArgumentOutOfRangeException(nameof(values), "No object in the values collection matched the selector." + string.Format(formatMessage, args));
      }
      
      public static IEnumerable<TValue> SelectWithIndex<TItem, TValue>(this IEnumerable<TItem> items, Func<TItem, int, TValue> transformationFunction)
      {
         // Because the method is an iterator, this Guard runs on the first MoveNext. The index
         // counts every source item, starting at 0.
         Guard.IsNotNull(transformationFunction, nameof(transformationFunction));
         int index = 0;
         foreach (TItem item in items.EmptyIfNull())
         {
            yield return transformationFunction(item, index);
            index++;
         }
      }

      public static IEnumerable<TValue> SelectDistinct<TItem, TValue>(this IEnumerable<TItem> items, [NotNull] Func<TItem, TValue> selectorFunction, IEqualityComparer<TValue> valueEqualityComparer = null)
      {
         // When no comparer is given, Distinct uses the default equality for TValue.
         return valueEqualityComparer != null 
            ? items.EmptyIfNull().Select(selectorFunction).Distinct(valueEqualityComparer)
            : items.EmptyIfNull().Select(selectorFunction).Distinct();
      }

      public static IEnumerable<T> Concat<T>(this IEnumerable<T> items, T element)
      {
         // Wraps the single element in a one-item sequence, so a null items yields just that
         // element.
         return items == null ? Enumerable.Repeat(element, 1) : items.Concat(Enumerable.Repeat(element, 1));
      }
      
      public static IEnumerable<T> Exclude<T>(this IEnumerable<T> items, Func<T, T, bool> equalityFunction, params T[] itemsToExclude)
      {
         // Exclude is not an iterator, so these checks and the Guard run at call time, while each
         // returned Where filters lazily.
         if (items == null)
         {
            return Enumerable.Empty<T>();
         }

         if (itemsToExclude.IsNullOrEmpty())
         {
            return items;
         }
         
         Guard.IsNotNull(equalityFunction, nameof(equalityFunction));

         // NOTE: Special handling to only run the comparison once in the cases where only one or two items have been passed in. This will run faster.
         if (itemsToExclude.Length == 1)
         {
            T toSkip = itemsToExclude[0];
            return items.Where(x => !equalityFunction(x, toSkip));
         }
         
         if (itemsToExclude.Length == 2)
         {
            T toSkipA = itemsToExclude[0];
            T toSkipB = itemsToExclude[1];
            return items.Where(x => !equalityFunction(x, toSkipA) && !equalityFunction(x, toSkipB));
         }
         
         // With three or more entries, each source item is tested against every entry in
         // itemsToExclude.
         return items.Where(x => !itemsToExclude.Any(j => equalityFunction(j, x)));
      }

      public static bool NotAny<TItem>([CanBeNull] this IEnumerable<TItem> source, [NotNull] Func<TItem, bool> searchFunction)
      {
         // A null source counts as having no match, so the answer is true without calling
         // searchFunction.
         if (source == null)
         {
            return true;
         }
         Guard.IsNotNull(searchFunction, nameof(searchFunction));
         return !source.Any(searchFunction);
      }

      /// <summary>
      /// The first item whose key is the largest, or default when the source is empty or no item's
      /// key is above the key type's default; so a true/false key finds the first true item or nothing.
      /// </summary>
      public static TItem FirstMaxByOrDefault<TItem, TKey>([NotNull] this IEnumerable<TItem> source, [NotNull] Func<TItem, TKey> keySelector)
      {
         Guard.IsNotNull(keySelector, nameof(keySelector));
         TItem best = default(TItem);
         TKey bestKey = default(TKey);
         foreach (TItem item in source)
         {
            TKey key = keySelector(item);
            // The strict greater-than keeps the earlier item on ties: keys 0, 3, 3 return the
            // second item. Comparer<TKey>.Default throws for a key type with no IComparable
            // implementation.
            if (Comparer<TKey>.Default.Compare(key, bestKey) > 0)
            {
               best = item;
               bestKey = key;
            }
         }
         return best;
      }
   }
}
