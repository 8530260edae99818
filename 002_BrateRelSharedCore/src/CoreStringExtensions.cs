using System;

namespace BrateRel.Shared.Core
{
    public static class CoreStringExtensions
    {
        public static bool EqualsOrdinalIgnoreCase(this string value, string other) =>
            string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static bool IsASCII(this char value) => value <= 0x7F;

        public static string GetFullName(this Type type) => type.FullName ?? type.Name;
    }
}
