/*
 * Drives the statistics chart page: it queries employee and route count data for the selected
 * station and date range, then shows the chart matching the selected count type. Count fetches
 * both data sets on a background task into fields, after which InitContent hands the current
 * type's data to its chart. Changing the type redraws from stored data, while changing the station
 * queries again.
 */
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolClient.View;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolWebApi;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    class QueryChartViewModel : ShowContentViewModel, ISelectedStationChangedListener
    {
        /// <summary>
        /// Picker entry: ShowName is the label, and Type is the key InitContent matches, "Employee"
        /// or "Route".
        /// </summary>
        public class CountType
        {
            public string ShowName { get; set; }

            public string Type { get; set; }

        }

        public DateQueryInfo DateQueryInfo { get; set; }

        private CountInfoInvoker Invoker;

        /// <summary>
        /// Hold the last successful results; each stays null until its query first succeeds and
        /// keeps its old value if a later query fails.
        /// </summary>
        private CountInfo EmployeeCountInfo;

        private CountInfo RouteCountInfo;

        private bool _IsLoading;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set { SetProperty(ref _IsLoading, value, ()=>IsLoading); }
        }

        public List<CountType> CountTypes { get; set; }

        private CountType _SelectCountType;
        public CountType SelectCountType
        {
            get { return _SelectCountType; }
            // Picking a type rebuilds the chart at once from already fetched data, without a new
            // query.
            set { SetProperty(ref _SelectCountType, value, ()=>SelectCountType); InitContent(); }
        }

        public DelegateCommand CCount { get; set; }

        private UserControl content;
        public UserControl Content
        {
            get { return content; }
            set { SetProperty(ref content, value, () => Content); }
        }

        public QueryChartViewModel()
        {
            Invoker = new CountInfoInvoker();

            CCount = new DelegateCommand(Count, CanCount);
            // The default range runs from the start of the day ChartQueryPeriod days ago to the
            // end of today; a period of 7 spans eight calendar days. Range edits re-check whether
            // CCount can run.
            DateQueryInfo = new DateQueryInfo(DateTime.Now.SetBeginOfDay().AddDays(-SettingManager.Instance.ChartQueryPeriod), DateTime.Now.SetEndOfDay(), CCount.RaiseCanExecuteChanged);

            if(SettingManager.Instance.AutoQuery)
            {
                // Count yields at its first await, so InitCountType below still runs and builds
                // the chart before the data arrives; Count refreshes it when it resumes.
                Count();
            }

            InitCountType();
        }

        private async void Count()
        {
            AppStatusViewModel.Instance.ShowCopyright(false);
            // The two requests run one after the other off the UI thread; the first failure shows
            // an error and skips the rest.
            await Task.Factory.StartNew(() =>
            {
                IsLoading = true;

                ApiResponse<CountInfo> employeeResponse = Invoker.QueryEmployeeCountInfos(AppStationsViewModel.Instance.SelectedStation.StationId, DateQueryInfo.Begin.ToNotNullable(), DateQueryInfo.End.ToNotNullable());
                if (employeeResponse.IsSuccessful)
                {
                    EmployeeCountInfo = employeeResponse.Content;
                }
                else
                {
                    AppStatusViewModel.Instance.ShowError("服务器连接失败,请检查网络连接...", 6);
                    IsLoading = false;
                    return;
                }

                ApiResponse<CountInfo> routeResponse = Invoker.QueryRouteCountInfos(AppStationsViewModel.Instance.SelectedStation.StationId, DateQueryInfo.Begin.ToNotNullable(), DateQueryInfo.End.ToNotNullable());
                if (routeResponse.IsSuccessful)
                {
                    RouteCountInfo = routeResponse.Content;
                }
                else
                {
                    AppStatusViewModel.Instance.ShowError("服务器连接失败,请检查网络连接...", 6);
                    IsLoading = false;
                    return;
                }

                IsLoading = false;
            });

            // Runs after the task ends, even after a failure, so the chart shows whatever the
            // fields now hold.
            InitContent();
        }

        private void InitContent()
        {
            if (SelectCountType == null)
            {
                return;
            }

            if (SelectCountType.Type.Equals("Employee"))
            {
                // A chart of the right kind is reinitialised in place; otherwise a new control
                // with its own view model replaces Content.
                if (Content != null && Content as EmployeeChartControl != null)
                {
                    (Content.DataContext as EmployeeChartViewModel).Init(EmployeeCountInfo);
                }
                else
                {
                    Content = new EmployeeChartControl() { DataContext = new EmployeeChartViewModel(EmployeeCountInfo) };
                }
            }
            else if (SelectCountType.Type.Equals("Route"))
            {
                if (Content != null && Content as RouteChart != null)
                {
                    (Content.DataContext as RouteChartViewModel).Init(RouteCountInfo);
                }
                else
                {
                    Content = new RouteChart() { DataContext = new RouteChartViewModel(RouteCountInfo) };
                }
            }
        }

        private void InitCountType()
        {
            CountTypes = new List<CountType>() { new CountType() { ShowName = "巡检员", Type = "Employee" }, new CountType() { ShowName = "线路", Type = "Route" } };
            SelectCountType = CountTypes[0];
        }

        private bool CanCount()
        {
            // The range's validation message goes into Error, so the view can show why counting is
            // disabled.
            if (DateQueryInfo.CanQuery(out string ErrorInfo))
            {
                Error = null;
                return true;
            }
            else
            {
                Error = ErrorInfo;
                return false;
            }
        }

        public void OnSelectedStationChanged(PatrolModel.Account.Station selectedStation)
        {
            Count();
        }
    }
}
