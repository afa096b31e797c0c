/*
 * Formats nullable DateTime values as strings and moves them between UTC, local and named time
 * zones. Null input gives an empty string or null rather than an exception. The Format methods use
 * the value as stored, while the UtcTo methods first mark it as UTC and then convert it.
 */
using System;
using System.Globalization;

namespace WeldaTix.Model.Utilities
{
    public static class DateTimeHelper
    {
        private const string DefaultDateTimeFormat = "G";
        private const string DefaultDateFormat = "d";

        public static string FormatUtcToLocal(DateTime? utcDateTime, string format = DefaultDateTimeFormat)
        {
            if (utcDateTime is null) return string.Empty;

            // SpecifyKind relabels without shifting, so an Unspecified 12:00 is read as 12:00 UTC
            // and prints as 14:00 on a UTC+2 machine.
            var utc = DateTime.SpecifyKind(utcDateTime.Value, DateTimeKind.Utc);
            return utc.ToLocalTime().ToString(format, CultureInfo.CurrentCulture);
        }

        public static string FormatUtcToTimeZone(DateTime? utcDateTime, string timeZoneId, string format = DefaultDateTimeFormat)
        {
            if (utcDateTime is null) return string.Empty;

            var utc = DateTime.SpecifyKind(utcDateTime.Value, DateTimeKind.Utc);
            // An unknown id throws TimeZoneNotFoundException.
            var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            var converted = TimeZoneInfo.ConvertTimeFromUtc(utc, timeZone);
            return converted.ToString(format, CultureInfo.CurrentCulture);
        }

        public static DateTime ToUtc(DateTime localDateTime)
        {
            // Local and Unspecified values are both treated as local time by ToUniversalTime.
            return localDateTime.Kind == DateTimeKind.Utc
                ? localDateTime
                : localDateTime.ToUniversalTime();
        }

        public static bool IsUtc(DateTime dateTime)
        {
            return dateTime.Kind == DateTimeKind.Utc;
        }

        public static string FormatDateTime(DateTime? date, string format = DefaultDateTimeFormat)
        {
            if (date is null)
                return string.Empty;
            return date.Value.ToString(format, CultureInfo.CurrentCulture);
        }

        public static string FormatDate(DateTime? date, string format = DefaultDateFormat)
        {
            if (date is null)
                return string.Empty;
            // ToDateOnly relabels the value as UTC without shifting it, so the printed date is the
            // calendar date of the stored value.
            return ToDateOnly(date)!.Value.ToString(format, CultureInfo.CurrentCulture);
        }

        public static DateOnly? ToDateOnly(DateTime? dateTime, bool useLocal = false)
        {
            if (dateTime is null) return null;

            // ToLocalTime treats an Unspecified value as UTC. With useLocal, 23:30 UTC on a UTC+2
            // machine becomes 01:30 the next day, and that later date is kept; without it, the
            // stored date is kept unchanged.
            var value = useLocal
                ? dateTime.Value.ToLocalTime()
                : DateTime.SpecifyKind(dateTime.Value, DateTimeKind.Utc);

            return DateOnly.FromDateTime(value);
        }
    }

}
