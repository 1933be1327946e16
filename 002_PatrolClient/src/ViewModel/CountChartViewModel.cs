/*
 * Counts of a statistics screen (QueryChartView): one row per patroller or per route of a
 * CountInfo, with the bar lengths of the chart.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.App;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Builds one chart row per name from a CountInfo, reading the four lists by index. Every bar
    /// is scaled against the largest count over all rows, so the longest bar is BAR_MAX_WIDTH wide.
    /// The two subclasses add nothing but their constructors.
    /// </summary>
    public abstract class CountChartViewModel : BindableBase
    {
        /// <summary>
        /// 最长的柱子的长度
        /// </summary>
        public const double BAR_MAX_WIDTH = 400;

        private List<CountItem> _Items = new List<CountItem>();
        public List<CountItem> Items
        {
            get { return _Items; }
            set { SetProperty(ref _Items, value); }
        }

        protected CountChartViewModel(CountInfo countInfo)
        {
            // Init runs from the base constructor, so Items is filled before any subclass
            // constructor body runs.
            Init(countInfo);
        }

        public void Init(CountInfo countInfo)
        {
            var items = new List<CountItem>();
            // Names sets the row count, and the three count lists are read at the same index, so
            // each must be at least as long as Names. A null CountInfo or a null Names gives no
            // rows.
            for (int i = 0; i < (countInfo?.Names?.Count ?? 0); i++)
            {
                items.Add(new CountItem
                {
                    Name = countInfo.Names[i],
                    DutyCount = countInfo.DutyCounts[i],
                    PatrolledCount = countInfo.PatrolledCounts[i],
                    MissedCount = countInfo.MissedCounts[i],
                });
            }
            // Takes the largest of the three counts over all rows, but at least 1. With no rows,
            // DefaultIfEmpty yields 0 and Math.Max raises it to 1, which also keeps the widths
            // below from dividing by zero. Example: rows with counts (10, 8, 2) and (5, 5, 0) give
            // max 10.
            double max = Math.Max(1, items.Select(c => Math.Max(c.DutyCount, Math.Max(c.PatrolledCount, c.MissedCount))).DefaultIfEmpty().Max());
            items.ForEach(c =>
            {
                // The width is proportional to max: with max 10, a duty count of 5 gives 5 * 400 /
                // 10 = 200.
                c.DutyWidth = c.DutyCount * BAR_MAX_WIDTH / max;
                c.PatrolledWidth = c.PatrolledCount * BAR_MAX_WIDTH / max;
                c.MissedWidth = c.MissedCount * BAR_MAX_WIDTH / max;
            });
            // A new list is assigned through SetProperty, so the change notice is raised; filling
            // the old list in place would not raise it.
            Items = items;
        }

        public class CountItem
        {
            public string Name { get; set; }
            public int DutyCount { get; set; }
            public int PatrolledCount { get; set; }
            public int MissedCount { get; set; }
            public double DutyWidth { get; set; }
            public double PatrolledWidth { get; set; }
            public double MissedWidth { get; set; }
        }
    }

    /// <summary>
    /// 按巡检员统计
    /// </summary>
    public class EmployeeChartViewModel : CountChartViewModel
    {
        public EmployeeChartViewModel(CountInfo countInfo) : base(countInfo) { }
    }

    /// <summary>
    /// 按线路统计
    /// </summary>
    public class RouteChartViewModel : CountChartViewModel
    {
        public RouteChartViewModel(CountInfo countInfo) : base(countInfo) { }
    }
}
