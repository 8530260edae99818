using System;
using System.Collections.Generic;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
   public static class CoreMathExtensions
   {
      /// <summary>
      /// Tells you if the object passed into the call is between the first two objects passed in.
      /// </summary>
      /// <typeparam name="T">Type to test. Must have a comparison defined, or a comparer needs to be passed in.</typeparam>
      /// <param name="item">The item to test</param>
      /// <param name="valueA">The first value in the range</param>
      /// <param name="valueB">The second value in the range</param>
      /// <param name="comparer">A comparer that you can pass in.</param>
      /// <returns>True if between the other two values inclusively.</returns>
      public static bool IsBetween<T>(this T item, T valueA, T valueB, IComparer<T> comparer = null)
      {
         // Comparer.Default throws at compare time if T has no ordering.
         if (comparer == null)
         {
            comparer = System.Collections.Generic.Comparer<T>.Default;
         }

         T smaller, larger;
         // The bounds may come in either order; equal bounds give a one-value range.
         if (comparer.Compare(valueA, valueB) < 0)
         {
            smaller = valueA;
            larger = valueB;
         }
         else
         {
            smaller = valueB;
            larger = valueA;
         }

         // For example 5 lies between 1 and 5, and also between 5 and 1.
         return comparer.Compare(item, smaller) >= 0 && comparer.Compare(item, larger) <= 0;
      }
      
      /// <summary>
      /// Tells you if the object passed into the call is between the first two objects passed in.
      /// </summary>
      /// <typeparam name="T">Type to test. Must have a comparison defined, or a comparer needs to be passed in.</typeparam>
      /// <param name="item">The item to test</param>
      /// <param name="valueA">The first value in the range</param>
      /// <param name="valueB">The second value in the range</param>
      /// <param name="comparer">A comparer that you can pass in.</param>
      /// <returns>True if between the other two values with the end value NOT inclusive.</returns>
      public static bool IsBetweenWithExclusiveEnd<T>(this T item, T valueA, T valueB, IComparer<T> comparer = null)
      {
         if (comparer == null)
         {
            comparer = System.Collections.Generic.Comparer<T>.Default;
         }

         // Sorting the bounds makes the exclusive end the larger one, whichever argument it came
         // from.
         T smaller, larger;
         if (comparer.Compare(valueA, valueB) < 0)
         {
            smaller = valueA;
            larger = valueB;
         }
         else
         {
            smaller = valueB;
            larger = valueA;
         }

         // With equal bounds nothing lies between, since the item cannot be both at least and
         // below the same value.
         return comparer.Compare(item, smaller) >= 0 && comparer.Compare(item, larger) < 0;
      }

   }
}
