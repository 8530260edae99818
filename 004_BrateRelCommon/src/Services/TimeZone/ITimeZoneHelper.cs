/*
 * Exposes an office time zone and converts UTC times into it.
 */
using System;

namespace BrateRel.Common.Services.TimeZone
{
    public interface ITimeZoneHelper
    {
        TimeZoneInfo OfficeTimeZone { get; }
        DateTime ConvertUtcTimeToOfficeTime(DateTime utcTime);
    }
}
