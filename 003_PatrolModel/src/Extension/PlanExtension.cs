/*
 * Derives a plan's daily patrol schedule. HasDuty decides whether a date is scheduled, using
 * weekday flags or the matching month entry. GetDutyTimes slices that day's patrol window into
 * duty slots of PatrolPeriod separated by RestPeriod, and GetDutyCount counts them.
 * GetScheduleTypeName maps the schedule type to a Chinese label.
 */
namespace PatrolModel.Extension
{
    using PatrolModel.Setting;
    using System;
    using System.Collections.Generic;

    public static class PlanExtension
    {
        /// <summary>
        /// 计划指定日期是否有巡检
        /// </summary>
        /// <param name="plan"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static bool HasDuty(this Plan plan, DateTime date)
        {
            // Any ScheduleType other than weekly or monthly yields false.
            switch (plan.ScheduleType)
            {
                case Plan.TYPE_WEEKLY:
                    if (plan.ScheduleWeekly == null)
                        return false;
                    switch (date.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            return plan.ScheduleWeekly.Sunday;
                        case DayOfWeek.Monday:
                            return plan.ScheduleWeekly.Monday;
                        case DayOfWeek.Tuesday:
                            return plan.ScheduleWeekly.Tuesday;
                        case DayOfWeek.Wednesday:
                            return plan.ScheduleWeekly.Wednesday;
                        case DayOfWeek.Thursday:
                            return plan.ScheduleWeekly.Thursday;
                        case DayOfWeek.Friday:
                            return plan.ScheduleWeekly.Friday;
                        case DayOfWeek.Saturday:
                            return plan.ScheduleWeekly.Saturday;
                    }
                    break;
                case Plan.TYPE_MONTHLY:
                    // Picks the month entry by year and month only; with no list or no match, the
                    // date counts as unscheduled.
                    var scheduleMonthly = plan.ScheduleMonthlys?.Find(sm => sm.YearMonth.Year == date.Year && sm.YearMonth.Month == date.Month);
                    if (scheduleMonthly == null)
                        return false;
                    // Reads the flag by reflection on a property named Day plus the day number, so
                    // March 7 reads Day7.
                    var propertyName = "Day" + date.Day;
                    return (bool)scheduleMonthly.GetType().GetProperty(propertyName).GetValue(scheduleMonthly, null);
            }
            return false;
        }

        /// <summary>
        /// 获取指定日期计划的值班列表（Tuple<begin, end>）,当targetDate==null时取当前日期
        /// </summary>
        /// <param name="plan"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        public static List<Tuple<DateTime, DateTime>> GetDutyTimes(this Plan plan, DateTime? targetDate = null)
        {
            var dutyTimes = new List<Tuple<DateTime, DateTime>>();
            // With no target date, the current day is used and HasDuty is not checked, so slots
            // are produced even on unscheduled days.
            var date = DateTime.Now;
            if (targetDate.HasValue)
            {
                date = targetDate.Value;
                if (!plan.HasDuty(date))
                {
                    return dutyTimes;
                }
            }
            // Clock offsets are added to midnight; the time of day of the argument is dropped.
            date = date.SetBeginOfDay();
            var dutyBegin = date.Add(plan.PatrolStart);
            var dutyEnd = dutyBegin.Add(plan.PatrolPeriod);
            // When start is at or after stop, the window crosses midnight, so stop is taken on the
            // next day; equal values give a full 24 hours.
            var maxEnd = date.Add(plan.PatrolStop).AddDays((plan.PatrolStart >= plan.PatrolStop) ? 1 : 0);
            // Only the slot start is bounded, so the last slot may end after maxEnd. Example:
            // start 22:00, stop 06:00, period 2h and rest 1h give 22-24, 01-03 and 04-06, then
            // 07:00 ends the loop.
            while (dutyBegin < maxEnd)
            {
                dutyTimes.Add(new Tuple<DateTime, DateTime>(dutyBegin, dutyEnd));
                dutyBegin = dutyEnd.Add(plan.RestPeriod);
                dutyEnd = dutyBegin.Add(plan.PatrolPeriod);
            }
            return dutyTimes;

        }

        /// <summary>
        /// 获取指定日期计划的值班次数，当targetDate==null时取当前日期
        /// </summary>
        /// <param name="plan"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        public static int GetDutyCount(this Plan plan, DateTime? targetDate = null)
        {
            return plan.GetDutyTimes(targetDate).Count;
        }

        /// <summary>
        /// 获取排班类型名称
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        public static string GetScheduleTypeName(this Plan plan)
        {
            switch (plan.ScheduleType)
            {
                case Plan.TYPE_WEEKLY:
                    return "按周排班";
                case Plan.TYPE_MONTHLY:
                    return "按月排班";
            }
            return "未知";
        }
    }
}
