/*
 * String and type helpers that fix the comparison rule in the method name and pass null through
 * where the code allows it.
 */
using System;

namespace BrateRel.Shared.Core
{
    public static class CoreStringExtensions
    {
        /// <summary>
        /// Two nulls are equal; null and any string are not.
        /// </summary>
        public static bool EqualsOrdinalIgnoreCase(this string value, string other) =>
            string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static bool EqualsOrdinal(this string value, string other) =>
            string.Equals(value, other, StringComparison.Ordinal);

        /// <summary>
        /// A null value gives false, but a null part throws ArgumentNullException from
        /// String.Contains.
        /// </summary>
        public static bool ContainsOrdinalIgnoreCase(this string value, string part) =>
            value != null && value.Contains(part, StringComparison.OrdinalIgnoreCase);

        /// <summary>Trims, passing null through.</summary>
        public static string SafeTrim(this string value) => value?.Trim();

        /// <summary>The value's UTF-8 bytes as Base64 text.</summary>
        public static string Base64EncodeToString(this string value) =>
            Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));

        /// <summary>
        /// True for the 128 ASCII code points, 0 through 0x7F; 'é' (0xE9) gives false.
        /// </summary>
        public static bool IsASCII(this char value) => value <= 0x7F;

        /// <summary>
        /// FullName is null for a generic type parameter, so its short Name is used instead.
        /// </summary>
        public static string GetFullName(this Type type) => type.FullName ?? type.Name;
    }
}
