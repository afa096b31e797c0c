/*
 * Date-only value wrapping a DateTime whose time is cut to midnight, keeping its Kind. A default
 * instance holds DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace WeldaTix.Model.Utilities
{
    public readonly struct DateOnly
    {
        private readonly DateTime dateTime;

        private DateOnly(DateTime dateTime)
        {
            this.dateTime = dateTime.Date;
        }

        public static DateOnly FromDateTime(DateTime dateTime)
        {
            return new DateOnly(dateTime);
        }

        public DateTime ToDateTime()
        {
            return dateTime;
        }

        public override string ToString()
        {
            return dateTime.ToString("d");
        }

        /// <summary>
        /// A call with no arguments binds to the override above, so this overload runs only when a
        /// format or provider is passed. Both format with the current culture by default.
        /// </summary>
        public string ToString(string format = "d", IFormatProvider? provider = null)
        {
            provider ??= CultureInfo.CurrentCulture;
            return dateTime.ToString(format, provider);
        }
    }
}
