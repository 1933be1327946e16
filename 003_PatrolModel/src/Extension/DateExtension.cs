/*
 * Extension helpers that snap a DateTime to day or month boundaries, name its weekday using the
 * zh-CN culture, and compare year and month.
 */
using System;
using System.Globalization;

namespace PatrolModel.Extension
{
    public static class DateExtension
    {
        public static DateTime SetBeginOfDay(this DateTime time)
        {
            time = time.Subtract(time.TimeOfDay);
            return time;
        }

        public static DateTime SetEndOfDay(this DateTime time)
        {
            // Midnight, plus one day, minus one second: any time on the 3rd gives 23:59:59 on the
            // 3rd.
            time = time.Subtract(time.TimeOfDay).AddDays(1).AddSeconds(-1);
            return time;
        }

        public static DateTime SetBeginOfMonth(this DateTime month)
        {
            month = month.AddDays(-month.Day + 1);
            return month;
        }

        public static DateTime SetEndOfMonth(this DateTime month)
        {
            // AddMonths clamps to the month's length, so Jan 31 gives Feb 28, and subtracting 28
            // days gives Jan 31; the time of day is kept.
            var nextMonth = month.AddMonths(1);
            month = nextMonth.AddDays(-nextMonth.Day);
            return month;
        }

        public static string GetDayName(this DateTime dateTime)
        {
            return new System.Globalization.CultureInfo("zh-CN").DateTimeFormat.GetDayName(dateTime.DayOfWeek);
        }

        public static bool YearMonthEquals(this DateTime first, DateTime second)
        {
            return first.Year == second.Year && first.Month == second.Month;
        }
    }
}
