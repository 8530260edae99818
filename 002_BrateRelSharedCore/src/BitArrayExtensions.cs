/*
 * Helpers for BitArray: rendering bits as a '0'/'1' string, clearing, building a mask of which
 * list items pass a test, listing set positions, comparing two arrays bit by bit, and checking
 * that a range of bits is all set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class BitArrayExtensions
    {
        public static string ToBitString(this BitArray bits)
        {
            var builder = new StringBuilder(bits.Length);
            // Index 0 becomes the first character, so bits {true, false, true} give "101".
            for (int i = 0; i < bits.Count; i++)
            {
                char ch = bits[i] ? '1' : '0';
                builder.Append(ch);
            }

            return builder.ToString();
        }

        public static void Clear(this BitArray bitArray)
        {
            bitArray?.SetAll(false);
        }

        /// <summary>
        /// The result has one bit per item at the same index, so GetTrueIndexes on it gives the
        /// positions of valid items. For example, [3, -1, 5] with x &gt; 0 gives bits 1,0,1 and
        /// then indexes 0 and 2.
        /// </summary>
        public static BitArray GetValidIndices<TValue>(this IList<TValue> items, Func<TValue, bool> isValidValue)
        {
            if (items.IsNullOrEmpty())
            {
                // A null or empty list returns an empty BitArray before isValidValue is checked.
                return new BitArray(0);
            }

            Guard.IsNotNull(isValidValue, nameof(isValidValue));

            int size = items.Count;

            var validIndices = new BitArray(size);

            for (int i = 0; i < size; i++)
            {
                validIndices[i] = isValidValue(items[i]);
            }

            return validIndices;
        }

        public static IEnumerable<int> GetTrueIndexes(this BitArray array)
        {
            if (array == null)
            {
                // Because this is an iterator, a null array gives an empty sequence rather than
                // failing when enumerated.
                yield break;
            }

            int count = array.Count;
            for (int i = 0; i < count; i++)
            {
                if (array[i])
                {
                    yield return i;
                }
            }
        }

        public static bool IsEqualTo(
            [CanBeNull] this BitArray bitArray,
            [CanBeNull] BitArray otherBitArray
        )
        {
            // Same reference, including both null, counts as equal.
            if (bitArray == otherBitArray)
            {
                return true;
            }

            if (bitArray == null || otherBitArray == null)
            {
                return false;
            }

            if (bitArray.Count != otherBitArray.Count)
            {
                return false;
            }

            int count = bitArray.Count;
            for (int i = 0; i < count; i++)
            {
                if (bitArray[i] == otherBitArray[i])
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        public static bool IsIndexRangeTrue(this BitArray bitArray, int start, int end = -1)
        {
            if (bitArray == null)
            {
                return false;
            }

            int arrayEnd = bitArray.Count - 1;

            // A negative end means the last index, so with 8 bits and start 2 the loop checks bits
            // 2 through 7.
            end = end < 0 ? arrayEnd : end;

            Guard.IsWithinInclusiveRange(start, 0, arrayEnd, nameof(start));
            Guard.IsWithinInclusiveRange(end, 0, arrayEnd, nameof(end));
            // The guards require both indexes inside 0..Count-1 with start <= end, so an empty
            // BitArray has no valid start.
            Guard.IsGreaterThanOrEqualTo(end, start, "Ending index must be greater than or equal to the start index.");

            for (int i = start; i <= end; i++)
            {
                if (bitArray[i] == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
