using System;
using System.Globalization;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// ISO 8601 text for dates; the round-trip form keeps the kind (Z for Utc, an offset for Local).
    /// </summary>
    public static class DateTimeExtensions
    {
        public static string ToIso8601(this DateTime date) => date.ToString("o", CultureInfo.InvariantCulture);

        public static DateTime ParseIso8601(string date) =>
            DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }
}
