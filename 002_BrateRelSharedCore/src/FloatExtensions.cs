/*
 * Compares floats by a fixed absolute tolerance, which must be positive, or by a tolerance scaled
 * by the larger magnitude of the two values.
 */
using System;

namespace BrateRel.Shared.Core
{
    public static class FloatExtensions
    {
        public static bool IsWithinTolerance(this float x, float y, float tolerance = 1e-05f)
        {
            Guard.IsGreaterThan(tolerance, 0f, nameof(tolerance));

            return Math.Abs(x - y) <= tolerance;
        }

        public static bool AboutEqual(this float x, float y, float tolerance = 1e-05f)
        {
            // For 100 and 100.0005 the bound is about 0.001, so they match; a zero against any
            // nonzero value never matches.
            float relTol = Math.Max(Math.Abs(x), Math.Abs(y)) * tolerance;
            return Math.Abs(x - y) <= relTol;
        }
    }
}
