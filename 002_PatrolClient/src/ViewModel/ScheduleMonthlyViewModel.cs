/*
 * Monthly schedule of a plan: the days picked on the calendar are kept in the plan's
 * ScheduleMonthlys, one entry per month with its Day1..Day31 flags.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolModel.Extension;
using PatrolModel.Setting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Converts between the calendar's list of dates and the plan's ScheduleMonthly entries. The
    /// Day1..Day31 flags are read and written by property name through reflection.
    /// </summary>
    public class ScheduleMonthlyViewModel : BindableBase
    {
        public Plan Plan { get; set; }

        private string _MonthInfo;
        /// <summary>
        /// 当前显示月份的排班天数
        /// </summary>
        public string MonthInfo
        {
            get { return _MonthInfo; }
            set { SetProperty(ref _MonthInfo, value); }
        }

        public ScheduleMonthlyViewModel(Plan plan)
        {
            Plan = plan;
            // Makes sure the list exists, so that the later Exists, Find and Add calls need no
            // null checks.
            if (Plan.ScheduleMonthlys == null)
            {
                Plan.ScheduleMonthlys = new List<ScheduleMonthly>();
            }
        }

        private static bool GetDay(ScheduleMonthly month, int day)
        {
            // Reads the property named "Day" plus the number; day must be 1..31, because no other
            // such property exists.
            return (bool)ReflectionUtil.GetProperty(month, "Day" + day);
        }

        /// <summary>
        /// 计划中已排班的日期 (每次读取都是新的列表)
        /// </summary>
        public List<DateTime> SelectedDates
        {
            get
            {
                // Only days that exist in each month are read, so for a 28-day month Day29..Day31
                // are skipped even if they are set.
                return Plan.ScheduleMonthlys
                    .SelectMany(m => Enumerable.Range(1, DateTime.DaysInMonth(m.YearMonth.Year, m.YearMonth.Month))
                        .Where(day => GetDay(m, day))
                        .Select(day => new DateTime(m.YearMonth.Year, m.YearMonth.Month, day)))
                    .ToList();
            }
        }

        public void UpdateSelectedDatesFromUI(IEnumerable<DateTime> dates)
        {
            // Times of day are dropped, so a date picked with a time still matches its day.
            var selected = dates.Select(d => d.Date).ToList();
            // An entry is added only for a month that has a picked date and no entry yet. Existing
            // entries are never removed, only cleared below.
            foreach (var month in selected.Select(d => new DateTime(d.Year, d.Month, 1)).Distinct())
            {
                if (!Plan.ScheduleMonthlys.Exists(m => m.YearMonth.YearMonthEquals(month)))
                {
                    Plan.ScheduleMonthlys.Add(new ScheduleMonthly { PlanId = Plan.Id, YearMonth = month });
                }
            }
            foreach (var m in Plan.ScheduleMonthlys)
            {
                // All 31 flags of every month are rewritten, so days missing from dates become
                // false. A month left with no picked days keeps its entry with all flags false.
                for (int day = 1; day <= 31; day++)
                {
                    bool isSelected = selected.Exists(d => d.YearMonthEquals(m.YearMonth) && d.Day == day);
                    typeof(ScheduleMonthly).GetProperty("Day" + day).SetValue(m, isSelected, null);
                }
            }
        }

        public void UpdateSelectedMonth(DateTime month)
        {
            var scheduleMonthly = Plan.ScheduleMonthlys.Find(m => m.YearMonth.YearMonthEquals(month));
            // Counts all 31 flags, unlike SelectedDates, which stops at the month's last day.
            int count = scheduleMonthly == null ? 0 : Enumerable.Range(1, 31).Count(day => GetDay(scheduleMonthly, day));
            // For example, a month with days 1, 15 and 28 set shows 3 days.
            MonthInfo = $"{month:yyyy年MM月} 排班 {count} 天";
        }
    }
}
