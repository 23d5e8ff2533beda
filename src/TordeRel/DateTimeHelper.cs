/*
 * Formats a DateTime by hand with a StringBuilder as year-month-day, a space, hour:minute:second
 * and a trailing 'Z'. Month, day, hour, minute and second below 10 get a leading zero. The fields
 * are used as given, with no conversion to UTC.
 */
using System;
using System.Text;

namespace TordeRel
{
    public static class DateTimeHelper
    {
        public static String ToSortableUtcStringFast(this DateTime dateTime)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(dateTime.Year).Append('-');
            // Pads by hand, so month 3 becomes "03" but month 12 stays "12"; the year is appended
            // with no padding at all.
            if (dateTime.Month < 10) stringBuilder.Append('0');
            stringBuilder.Append(dateTime.Month).Append('-');
            if (dateTime.Day < 10) stringBuilder.Append('0');
            stringBuilder.Append(dateTime.Day).Append(' ');
            if (dateTime.Hour < 10) stringBuilder.Append('0');
            stringBuilder.Append(dateTime.Hour).Append(':');
            if (dateTime.Minute < 10) stringBuilder.Append('0');
            stringBuilder.Append(dateTime.Minute).Append(':');
            if (dateTime.Second < 10) stringBuilder.Append('0');
            stringBuilder.Append(dateTime.Second).Append('Z');

            return stringBuilder.ToString();
        }
    }
}
