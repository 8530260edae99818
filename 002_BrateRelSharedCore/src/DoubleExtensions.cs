using System;
using System.Collections.Generic;

namespace BrateRel.Shared.Core
{
    /// <summary>
    ///     Provides extensions to <see cref="double"/> to aid in computation.
    /// </summary>
    public static class DoubleExtensions
    {
        public static bool IsNaN(this double value)
        {
            return double.IsNaN(value);
        }

        public static bool IsInfinityOrNaN(this double value)
        {
            return double.IsInfinity(value) || double.IsNaN(value);
        }

        public static bool IsPositiveReal(this double value)
        {
            // Zero, negatives, infinities and NaN all return false.
            return !double.IsInfinity(value) && !double.IsNaN(value) && value > 0;
        }

        public static double ValueOrZeroIfInfinity(this double value)
        {
            // Only infinities become 0; NaN passes through unchanged.
            return double.IsInfinity(value) ? 0.0 : value;
        }

        public static bool IsWithinTolerance(this double x, double y, double tolerance)
        {
            // If either value or the tolerance is NaN, the comparison is false.
            return Math.Abs(x - y) <= tolerance;
        }

        public static double? NullIfInfinityOrNaN(this double value)
        {
            if(value.IsInfinityOrNaN())
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Sums up a set of values that has 0 or more NaN values
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double SumNonNanValues(params double[] values)
        {
            // A null or empty input gives NaN, but an all-NaN input gives 0.0. For example, (1,
            // NaN, 2) sums to 3.
            if (values.IsNullOrEmpty())
            {
                return double.NaN;
            }

            var sum = 0.0;

            foreach (double value in values)
            {
                if (!value.IsNaN())
                {
                    sum += value;
                }
            }

            return sum;
        }

        /// <summary>
        /// A wrapper about <see cref="double.ToString(IFormatProvider)"/> with <see cref="System.Globalization.CultureInfo"/> CultureInfo.InvariantCulture
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Formatted string that will output the same in all cultures</returns>
        public static string ToInvariantString(this double value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A wrapper about <see cref="double.ToString(string, IFormatProvider)"/> with <see cref="System.Globalization.CultureInfo"/> CultureInfo.InvariantCulture
        /// </summary>
        /// <param name="value">Value to format</param>
        /// <param name="format">Format to use</param>
        /// <returns>Formatted string that will output the same in all cultures</returns>
        public static string ToInvariantStringWithFormat(this double value, string format)
        {
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This method gets the min max and average of a given enumerable collection of doubles
        /// </summary>
        /// <param name="values">Collection of doubles to retrieve QAStats against</param>
        public static Tuple<double, double, double> GetMinMaxAverage(this IList<double> values)
        {
            if(values.IsNullOrEmpty())
            {
                // An empty or null list gives NaN for all three values.
                return Tuple.Create(double.NaN, double.NaN, double.NaN);
            }

            double min = values[0];
            double max = values[0];
            // Accumulates the sum, and is divided by count only at the end.
            double avg = values[0];

            int count = values.Count;
            for(int i = 1; i < count; i++)
            {
                double value = values[i];

                // Any NaN makes all three results NaN, since partial statistics would be
                // misleading. A NaN in the first element is not caught here, but comparisons with
                // it are false, so it spreads to the results anyway.
                if(double.IsNaN(value))
                {
                    min = max = avg = double.NaN;
                    break;
                }

                if(value < min)
                {
                    min = value;
                }

                if(value > max)
                {
                    max = value;
                }

                avg += value;
            }

            if(!double.IsNaN(avg))
            {
                // For example, (2, 4, 6) gives a sum of 12 divided by a count of 3, so an average
                // of 4.
                avg /= count;
            }

            return Tuple.Create(min, max, avg);
        }

        /// <summary>
        /// This method gets the min, max, sum and average of a given enumerable collection of doubles
        /// </summary>
        /// <param name="values">Collection of doubles to retrieve QAStats against</param>
        public static Tuple<double, double, double, double> GetMinMaxSumAverage(this IEnumerable<double> values)
        {
            if(values == null)
            {
                return Tuple.Create(double.NaN, double.NaN, double.NaN, double.NaN);
            }

            // Starting from the infinities means the first value always replaces both bounds.
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            double sum = 0;
            int count = 0;

            foreach(double value in values)
            {
                count++;

                if(double.IsNaN(value))
                {
                    // The first NaN ends the loop early with all four results NaN.
                    return Tuple.Create(double.NaN, double.NaN, double.NaN, double.NaN);
                }

                if(value < min)
                {
                    min = value;
                }

                if(value > max)
                {
                    max = value;
                }

                sum += value;
            }

            var avg = double.NaN;
            // An empty sequence would otherwise return +Infinity and -Infinity as the bounds.
            if(count == 0)
            {
                return Tuple.Create(double.NaN, double.NaN, double.NaN, double.NaN);
            }

            // A NaN sum can still occur here when +Infinity and -Infinity are both present.
            if(!double.IsNaN(sum))
            {
                avg = sum / count;
            }

            return Tuple.Create(min, max, sum, avg);
        }
    }
}
