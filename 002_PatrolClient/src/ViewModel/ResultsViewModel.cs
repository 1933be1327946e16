/*
 * Views for a patrol result screen. QueryResultViewModel gets Duty records through its base class
 * and the DutyInvoker querier. When a station is selected, it turns each kept duty's PatrolResults
 * into ResultItem rows for a grid with vertically merged cells. Printing takes the grid's current
 * items and sends them to a Stimulsoft list report. ResultItem formats the plan and patrol times
 * and works out whether each checkpoint was on time or missed. The file also holds a card
 * comparer, a selectable card row and an abstract add/update contract for popups.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Print;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolClient.View.Custom;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Records;
using PatrolWebApi;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Print;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using static PatrolClient.Utils.LanLoader;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Two DeviceCardRecord objects count as equal when their Card values match, so Distinct or a
    /// HashSet using this comparer keeps one record per card.
    /// </summary>
    public  class PatrolRecordComparer : IEqualityComparer<DravaRo.DeviceCardRecord>
    {
        public  bool Equals(DravaRo.DeviceCardRecord x, DravaRo.DeviceCardRecord y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }
            // The same reference, including two nulls, has already returned true, so one null here
            // means the records differ; this check also stops Card being read from null.
            if (x == null || y == null)
            {
                return false;
            }
            return x.Card == y.Card;
        }

        public int GetHashCode(DravaRo.DeviceCardRecord obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return 0;
            }
            // The hash comes from Card alone, so it stays consistent with Equals.
            return obj.Card.GetHashCode();
        }
    }
    /// <summary>
    /// A bindable row holding a selection flag, card, name and error text; every setter goes
    /// through SetProperty so bound views are notified of changes.
    /// </summary>
    public class AddItem : BindableBase
    {
        // 是否选择
        private  bool select;

        public bool Select
        {
            get { return select; }
            set
            {
                SetProperty(ref select, value);
            }
        }
        // 卡号
        private  string card;
        public string Card
        {
            get { return card; }
            set
            {
                SetProperty(ref card, value);
            }
        }

        // 器材名称
        private  string name;
        
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value);
            }
        }

        // 错误信息
        private  string error;
        public string Error
        {
            get { return error; }
            set
            {
                SetProperty(ref error, value);
            }
        }
    }
    /// <summary>
    /// Subclasses return a bool from both AddInfo and UpdateInfo to report the outcome.
    /// </summary>
    public abstract class AbstractPopupInfoViewModel : AbstractPopupViewModel
    {
        // 添加事件的信息
        public abstract bool AddInfo();

        // 更新事件信息
        public  abstract bool UpdateInfo();
    }



    /// <summary>
    /// 巡更结果
    /// </summary>
    public class QueryResultViewModel : BaseQueryDataViewModel<Duty>
    {
        /// <summary>
        /// Each read of Querier creates a new DutyInvoker, separate from the Invoker field.
        /// </summary>
        public override IQueryStationInfo<Duty> Querier => new DutyInvoker();

        // 记录的结果
        private ObservableCollection<ResultItem> results;
        public ObservableCollection<ResultItem> Results
        {
            get { return results; }
            set { SetProperty(ref results, value); }
        }

        // 合并列的方向
        private MergedCellsDirection _MergedCellsDirection;

        public MergedCellsDirection MergedCellsDirection
        {
            get { return _MergedCellsDirection; }
            set { SetProperty(ref _MergedCellsDirection, value); }
        }

        public DelegateCommand CQuery { get; set; }
        public DelegateCommand CReset { get; set; }
        public DelegateCommand<PatrolResult> CPatrolDetail { get; set; }
        
        private readonly DutyInvoker Invoker = new DutyInvoker();
        public QueryResultViewModel()
        {
            Results = new ObservableCollection<ResultItem>();
            // CanQuery has a side effect: each time it is evaluated it sets or clears Error.
            CQuery = new DelegateCommand(LoadDatas, CanQuery);
            CReset = new DelegateCommand(Reset);
            // Opens the attachments of one PatrolResult in a modal window; the call blocks until
            // the window is closed.
            CPatrolDetail = new DelegateCommand<PatrolResult>((p) =>
            {
                AttachmentsWindow win = new AttachmentsWindow(p);
                win.ShowDialog();
            });

            // Reset runs last because it needs CQuery to exist: it passes
            // CQuery.RaiseCanExecuteChanged to DateQueryInfo and may call LoadDatas.
            Reset();
        }

       

        /// <summary>
        /// 判断控件能否执行
        /// </summary>
        /// <returns></returns>
        private bool CanQuery()
        {
            // A valid range clears Error; an invalid one shows the validation message.
            if (DateQueryInfo.CanQuery(out string message))
            {
                Error = null;
                return true;
            }
            else
            {
                Error = message;
                return false;
            }
        }

        /// <summary>
        /// 根据当前选择的站点，过滤出来响应的数据
        /// </summary>
        private void FilterDatas(Station selectedStation)
        {
            // Merging is switched off before Results is replaced and set back to Vertical
            // afterwards, so the bound grid sees a merge change after the new rows are in place.
            MergedCellsDirection = MergedCellsDirection.None;
            // Only duties whose StationId is among the selected station's related stations are
            // kept, and each one becomes one row per PatrolResult. For example, duties with 5 and
            // 3 checkpoints give 8 rows, and a duty with no results gives none.
            IEnumerable<ResultItem> newResults = Datas
                            .Where((d) => selectedStation.GetRelatedStations(false, true, true).Exists((st) => st.StationId == d.StationId))
                            .SelectMany((duty) =>
                            {
                                return duty.PatrolResults
                                    .Select((pr) =>
                                    { 
                                        // StationName is looked up among the related stations of
                                        // UserStation, not the selected station, and is null when
                                        // no match is found. EmployeeName uses the guard on the
                                        // patrol record and falls back to the duty's guard.
                                        ResultItem result = new ResultItem
                                        {
                                            StationId = duty.StationId,

                                            StationName = MainWindowViewModel.UserStation
                                                .GetRelatedStations(false, true, true)
                                                .FirstOrDefault(s=>s.StationId==duty.StationId)?.Name,

                                            RouteName = duty.RouteName,
                                            PlanName = duty.PlanName,
                                            EmployeeName = pr.PatrolRecord?.EmployeeName ?? duty.EmployeeName,
                                            PlaceName = pr.PlaceName,
                                            
                                            Source = pr
                                        };
                                        // 巡检详情从结果的 Duty 读取计划和线路
                                        pr.Duty = duty;
                                        result.SetPlanTime(duty.DutyBegin, duty.DutyEnd);
                                        result.SetPatrolTime(pr.PatrolRecord?.PlaceTime);
                                        return result;
                                    });
                            });
            // The query is lazy, so all filtering and row building happens here, once, while the
            // collection is filled.
            Results = new ObservableCollection<ResultItem>(newResults);
            MergedCellsDirection = MergedCellsDirection.Vertical;
        }


        public override void OnSelectedStationChanged(Station selectedStation)
        {
            // The base handler runs first, then the rows are rebuilt for the new station.
            base.OnSelectedStationChanged(selectedStation);
            FilterDatas(selectedStation);
            
        }
        
        private  void Reset()
        {
            // The range runs from the SetBeginOfDay value of today, moved back ResultQueryPeriod
            // days, to the current time. With a period of 3 it starts at the day start three days
            // ago. Changes to the range raise CQuery's can-execute check.
            DateQueryInfo = new DateQueryInfo(
                DateTime.Now.SetBeginOfDay().AddDays(-SettingManager.Instance.ResultQueryPeriod), 
                DateTime.Now,
                CQuery.RaiseCanExecuteChanged);
            // With AutoQuery on, this also loads data during construction.
            if (SettingManager.Instance.AutoQuery)
            {
                LoadDatas();
            }
            CQuery.RaiseCanExecuteChanged();
        }
        protected override string ExportFileName => Load("MenuQueryResult");

        /// <summary>
        /// False when Results is null (null?.Count &gt; 0 evaluates to false) or empty.
        /// </summary>
        public override bool CanExport => Results?.Count > 0  ;

        public override  void Print(Control control)
        {
            RadGridView grid = control as RadGridView;

            List<ResultItem> results = new List<ResultItem>();
            // Reads the grid's items rather than Results, so the print follows the rows the grid
            // currently holds.
            foreach (ResultItem item in grid.Items)
            {
                results.Add(item);
            }
            // The row count is passed into the localized message text.
            StiReportUtil.ShowSimpleListReport("Results.mrt",results, Load("ResultPrintTitle"),Load("ResultPrintMessage",results.Count));

        }
     }

    /// <summary>
    /// One grid row per checkpoint of a duty; IsShow is its only property that raises change
    /// notification.
    /// </summary>
    public class ResultItem:BindableBase
    {
        private  bool _IsShow;

        public bool IsShow
        {
            get { return _IsShow; }
            set { SetProperty(ref _IsShow, value); }
        }
        // 站点编号
        public  long StationId { get; set; }


        // 站点名称
        public  string StationName { get; set; }

        // 路线名称
        public string RouteName { get; set; }

        // 计划名称
        public string PlanName { get; set; }

        // 计划时间
        public string PlanTime { get; set; }

        // 巡更人姓名
        public string EmployeeName { get; set; }

        // 巡更点名称
        public string PlaceName { get; set; }

        // 巡更时间
        public  string PatrolTime { get; set; }

        // 是否巡更
        public  bool IsPatroled { get; set; }

        // 巡更结果
        public  string PatrolResult { get; set; }

        // 事件名称
        public  string EventName { get; set; }
        public string PhotoUrls { get; set; }

        public PatrolResult Source { get; set; }

        /// <summary>
        /// Any recorded time counts as on time ("准时"); the time is not compared with the plan
        /// window. A null time leaves PatrolTime null, sets IsPatroled to false and marks the row
        /// missed ("漏巡").
        /// </summary>
        public void SetPatrolTime(DateTime?  time)
        {
            PatrolTime = time?.ToString("yyyy-MM-dd HH:mm:ss");
            IsPatroled =  time != null ;
            PatrolResult = time == null ? "漏巡" : "准时";
        }
        /// <summary>
        /// The start keeps the year and the end drops it, giving " yyyy/MM/dd HH:mm - MM/dd HH:mm "
        /// with its leading and trailing spaces.
        /// </summary>
        public void SetPlanTime(DateTime begin,DateTime end)
        {
            string beginTime = begin.ToString(" yyyy/MM/dd HH:mm");
            string endTime = end.ToString("MM/dd HH:mm ");
            this.PlanTime = beginTime + " - " + endTime;
        }
    }
}
