/*
 * Byte-array and generic array helpers: zero tests, an in-place shift left by one element, and
 * element-wise conversion into a new array.
 */
using System;
using System.Linq;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public static class CoreArrayExtensions
    {
        [ContractAnnotation("buffer:null => false")]
        public static bool IsAllZeros(this byte[] buffer)
        {
            if (buffer.IsNullOrEmpty())
            {
                return false;
            }

            return buffer.All(x => x.Equals((byte)0));
        }

        [ContractAnnotation("buffer:null => true")]
        public static bool IsNonZero(this byte[] buffer)
        {
            // Null or empty counts as non-zero, so for every input IsNonZero returns the opposite
            // of IsAllZeros.
            if (buffer.IsNullOrEmpty())
            {
                return true;
            }

            return buffer.Any(x => x.Equals((byte)0) == false);
        }

        public static void ShiftValuesLeft([CanBeNull] this byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0)
            {
                return;
            }

            // Each byte moves down one slot, the first is dropped and the last becomes 0, so {1,
            // 2, 3} becomes {2, 3, 0}.
            int last = buffer.Length - 1;
            for (int i = 0; i < last; i++)
            {
                buffer[i] = buffer[i + 1];
            }

            buffer[last] = 0;
        }

        [ContractAnnotation("array:null => null; array:notnull => notnull")]
        public static TValue[] ConvertArrayValues<TItem, TValue>(
            [CanBeNull] this TItem[] array,
            [NotNull] Converter<TItem, TValue> converter
        )
        {
            if (array == null)
            {
                // A null array returns null before the converter is checked.
                return null;
            }

            Guard.IsNotNull(converter, nameof(converter));

            return Array.ConvertAll(array, converter);
        }
    }
}
