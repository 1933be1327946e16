/*
 * Drives the add/edit form for a patrol plan: each bound property setter writes its value straight
 * into Plan, so Plan always holds the current form state and is what Save sends. The constructor
 * copies Plan's fields into the bound properties. LoadServerDatas then fills Stations, Patrollers
 * and Routes from the server and must run before SelectedStation is set, because that setter walks
 * Routes and Patrollers. Choosing a station filters the visible routes and patrollers and replaces
 * any selection that becomes hidden. Time settings rebuild the list of daily duty slots through
 * PatrolCount, and Save validates both sections before posting a new plan or putting an edited
 * one.
 */
using Microsoft.Practices.Prism.Commands;
using MahApps.Metro.Controls.Dialogs;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Setting;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using PatrolClient.ViewModels;

namespace PatrolClient.ViewModel
{
    public class PlanDetailViewModel : ShowContentViewModel, ISelectedStationChangedListener
    {
        /// <summary>
        /// Used only by Save, which calls PutData in edit mode and PostData otherwise.
        /// </summary>
        private readonly PlanInvoker PlanInvoker = new PlanInvoker();

        /// <summary>
        /// In edit mode this is the instance passed to the constructor, so edits change the
        /// caller's object directly, even if Save is never called.
        /// </summary>
        public Plan Plan { get; set; } = new Plan();
        public bool IsEditMode { get; set; }
        public string Title { get; set; }

        private bool _IsLoading;
        public bool IsLoading 
        { get { return _IsLoading; } 
            set { SetProperty(ref _IsLoading, value); } }

        public DelegateCommand CSave { get; set; }



        #region---------- 基本信息 ------

        public ErrorLabelViewModel BaseInfoError { get; set; } = new ErrorLabelViewModel();

        string _PlanName;
        public string PlanName
        {
            get { return _PlanName; }
            set { SetProperty(ref _PlanName, value); Plan.Name = value; }
        }

        List<Station> _Stations;
        public List<Station> Stations
        {
            get { return _Stations; }
            set { SetProperty(ref _Stations, value); }
        }

        Station _SelectedStation;
        public Station SelectedStation
        {
            get { return _SelectedStation; }
            set
            {
                SetProperty(ref _SelectedStation, value);
                // Clearing the station stores 0 rather than leaving the previous id.
                Plan.StationId = value?.StationId ?? 0;

                // Only routes of the selected station stay visible. If the current route is
                // hidden, the first visible route is chosen instead; this is null when the station
                // has none, and the SelectedRoute setter then shows the no-route message.
                foreach (var routeVm in Routes) { routeVm.IsShow = (value?.StationId == routeVm.Data.StationId); }
                if (SelectedRoute?.IsShow != true)
                {
                    SelectedRoute = Routes.FirstOrDefault(r => r.IsShow);
                }

                // The three true flags are passed through unchanged to GetRelatedStations. The
                // undefined-employee entry is skipped, so its IsShow is never changed here. When
                // the current patroller is hidden, the selection falls back to that entry.
                var relatedStationIds = value?.GetRelatedStations(true, true, true).Select(s => s.StationId) ?? Enumerable.Empty<long>();
                foreach (var user in Patrollers.Where(e => e.Data.Id != User.UndefineEmployeeId))
                {
                    user.IsShow = relatedStationIds.Contains(user.Data.StationId);
                }
                if (SelectedPatroller?.IsShow != true)
                {
                    SelectedPatroller = Patrollers.FirstOrDefault(e => e.Data.Id == User.UndefineEmployeeId);
                }
            }
        }

        List<ItemViewModel<Route>> _Routes;
        public List<ItemViewModel<Route>> Routes
        {
            get { return _Routes; }
            set { SetProperty(ref _Routes, value); }
        }

        ItemViewModel<Route> _SelectRoute;
        public ItemViewModel<Route> SelectedRoute
        {
            get
            {
                return _SelectRoute;
            }
            set
            {
                SetProperty(ref _SelectRoute, value);
                // A null selection stores 0 as the route id.
                Plan.RouteId = value?.Data?.Id ?? 0;
                if (value == null)
                {
                    SelectedRouteErrorInfo = "当前选中的站点下没有巡检线路,请先去添加线路";
                }
                else if (value.Data?.Places?.Count <= 0)
                {
                    SelectedRouteErrorInfo = "注意:该巡检线路下没有巡检点,请去添加巡检点";
                }
                else
                {
                    PlacesCount = "线路中的巡检点: " + value.Data.Places?.Count;
                    SelectedRouteErrorInfo = null;
                }
                IsSelectedRouteError = (SelectedRouteErrorInfo != null);
            }
        }

        string _SelectedRouteErrorInfo;
        public string SelectedRouteErrorInfo
        {
            get { return _SelectedRouteErrorInfo; }
            set { SetProperty(ref _SelectedRouteErrorInfo, value); }
        }
        bool _IsSelectedRouteError;
        public bool IsSelectedRouteError
        {
            get { return _IsSelectedRouteError; }
            set { SetProperty(ref _IsSelectedRouteError, value); }
        }
        string _PlacesCount;
        public string PlacesCount
        {
            get { return _PlacesCount; }
            set { SetProperty(ref _PlacesCount, value); }
        }

        List<ItemViewModel<User>> _Patrollers;
        public List<ItemViewModel<User>> Patrollers
        {
            get { return _Patrollers; }
            set { SetProperty(ref _Patrollers, value); }
        }

        ItemViewModel<User> _SelectedPatroller;
        public ItemViewModel<User> SelectedPatroller
        {
            get
            {
                return _SelectedPatroller;
            }
            set
            {
                SetProperty(ref _SelectedPatroller, value);
                // Only a positive id is stored; a null selection or any id of 0 or below leaves
                // the plan without an assigned employee.
                Plan.EmployeeId = value?.Data?.Id > 0 ? value?.Data?.Id : null;
            }
        }

        /// <summary>
        /// Each check overwrites the previous message, so only the last failing check is shown. For
        /// example, a missing name plus a missing station shows only the station message. An empty,
        /// non-null name passes.
        /// </summary>
        bool VerifyBaseInfo()
        {
            BaseInfoError.Error = null;

            if (PlanName == null)
            { BaseInfoError.Error = "请输入巡检计划名称"; }
            if (SelectedStation == null)
            { BaseInfoError.Error = "请选择所属站点"; }
            if (SelectedRoute == null)
            { BaseInfoError.Error = "请选择巡检线路"; }
            if (SelectedPatroller == null)
            { BaseInfoError.Error = "请选择巡检员"; }

            return (BaseInfoError.Error == null);
        }

        #endregion

        #region--------- 时间安排 ------

        #region---- 巡检方式 ----

        bool _IsWeeklySchedule;
        public bool IsWeeklySchedule
        {
            get { return _IsWeeklySchedule; }
            // Setting false never clears ScheduleType; only the option switched to true writes its
            // type.
            set { SetProperty(ref _IsWeeklySchedule, value); if (value) { Plan.ScheduleType = Plan.TYPE_WEEKLY; } }
        }

        bool _IsMonthlySchedule;
        public bool IsMonthlySchedule
        {
            get { return _IsMonthlySchedule; }
            set { SetProperty(ref _IsMonthlySchedule, value); if (value) { Plan.ScheduleType = Plan.TYPE_MONTHLY; } }
        }

        public ScheduleWeeklyViewModel ScheduleWeeklyVM { get; set; }

        public ScheduleMonthlyViewModel ScheduleMonthlyVM { get; set; }

        public ErrorLabelViewModel TimeInfoError { get; set; } = new ErrorLabelViewModel();

        TimeSpan _DailyBeginTime;
        public TimeSpan DailyBeginTime
        {
            get { return _DailyBeginTime; }
            // Both ShowNextDay and PatrolCount depend on this value, so they are re-raised here.
            set { SetProperty(ref _DailyBeginTime, value); OnPropertyChanged("ShowNextDay"); Plan.PatrolStart = value; 
                OnPropertyChanged("PatrolCount");}
        }

        TimeSpan _DailyEndTime;
        public TimeSpan DailyEndTime
        {
            get { return _DailyEndTime; }
            set { SetProperty(ref _DailyEndTime, value); OnPropertyChanged("ShowNextDay"); Plan.PatrolStop = value;
                OnPropertyChanged("PatrolCount");}
        }

        public Visibility ShowNextDay
        {
            get
            {
                // End at or before begin means the range crosses midnight, e.g. 22:00–06:00. An
                // end with Days == 1 (24:00 or later) also counts. Hidden keeps the label's layout
                // space.
                return (DailyEndTime <= DailyBeginTime || DailyEndTime.Days == 1) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        int _PatrolPeriodMinute;
        public int PatrolPeriodMinute
        {
            get { return _PatrolPeriodMinute; }
            set { SetProperty(ref _PatrolPeriodMinute, value); Plan.PatrolPeriod = TimeSpan.FromMinutes(value); OnPropertyChanged("PatrolCount"); }
        }

        int _RestPeriodMinute;
        public int RestPeriodMinute
        {
            get { return _RestPeriodMinute; }
            set { SetProperty(ref _RestPeriodMinute, value); Plan.RestPeriod = TimeSpan.FromMinutes(value); OnPropertyChanged("PatrolCount"); }
        }


        /// <summary>
        /// The getter has side effects. It is evaluated whenever a time setter raises PatrolCount,
        /// and each time it rebuilds DutyTimes, toggles ShowPatrolCount and raises DutyTimes. A
        /// slot whose end date is after today is tagged as next day. The returned text carries the
        /// slot count.
        /// </summary>
        public string PatrolCount
        {
            get
            {
                if (VerifyTimeInfo())
                {
                    ShowPatrolCount = true;
                    DutyTimes.Clear();
                    var dutyTimes = Plan.GetDutyTimes(null);
                    foreach (var d in dutyTimes)
                    {
                        var isNextDay = d.Item2.Date > DateTime.Now.Date;
                        DutyTimes.Add(d.Item1.ToString("HH:mm") + " - "
                                + d.Item2.ToString("HH:mm") + (isNextDay ? "  (次日)" : ""));
                    }
                    OnPropertyChanged("DutyTimes");
                    return "每日巡检次数:   " + DutyTimes.Count;
                }
                else
                {
                    ShowPatrolCount = false;
                    return null;
                }
            }
        }


        /// <summary>
        /// Rebuilt in place by PatrolCount rather than replaced.
        /// </summary>
        public ObservableCollection<string> DutyTimes { get; set; } = new ObservableCollection<string>();

        public bool ShowPatrolCount
        {
            get { return _ShowPatrolCount; }
            set { SetProperty(ref _ShowPatrolCount, value); }
        }        bool _ShowPatrolCount;


        /// <summary>
        /// Uses the same last-failure-wins order as VerifyBaseInfo. For example, a period of 5 with
        /// a rest of -1 shows only the rest message. A rest of 0 is allowed.
        /// </summary>
        bool VerifyTimeInfo()
        {
            TimeInfoError.Error = null;

            if (PatrolPeriodMinute < 10)
            { TimeInfoError.Error = "巡检时间不能少于 10 分钟"; }
            if (RestPeriodMinute < 0)
            { TimeInfoError.Error = "请输入正确的休息时间"; }

            return (TimeInfoError.Error == null);
        }

        #endregion

        #endregion

        /// <summary>
        /// A null plan keeps the default new Plan and add mode. Server data is not loaded here;
        /// LoadServerDatas is a separate call.
        /// </summary>
        public PlanDetailViewModel(Plan plan)
        {
            if (plan != null)
            {
                IsEditMode = true;
                Title = "编辑巡检计划";
                Plan = plan;
            }
            else { Title = "新增巡检计划"; }
            InitLocalData();
            CSave = new DelegateCommand(Save);
            CClose = new DelegateCommand(Close);
        }

        /// <summary>
        /// Each assignment goes through its setter and writes back into Plan. The int casts
        /// truncate, so a 90.5-minute period is shown and stored again as 90 minutes.
        /// </summary>
        void InitLocalData()
        {
            PlanName = Plan.Name;
            DailyBeginTime = Plan.PatrolStart;
            DailyEndTime = Plan.PatrolStop;
            PatrolPeriodMinute = (int)Plan.PatrolPeriod.TotalMinutes;
            RestPeriodMinute = (int)Plan.RestPeriod.TotalMinutes;
            // If ScheduleType matches neither constant, both options stay false and ScheduleType
            // is left as it was.
            IsWeeklySchedule = (Plan.ScheduleType == Plan.TYPE_WEEKLY);
            IsMonthlySchedule = (Plan.ScheduleType == Plan.TYPE_MONTHLY);
            ScheduleWeeklyVM = new ScheduleWeeklyViewModel(Plan);
            ScheduleMonthlyVM = new ScheduleMonthlyViewModel(Plan);
        }

        /// <summary>
        /// The three queries run one after another on background tasks, each awaited before the
        /// next starts. Any failure shows a message and closes the form, skipping the later queries
        /// and the selection step. The patroller list always begins with the undefined-employee
        /// entry, and NONE_DATA yields a list holding only that entry.
        /// </summary>
        public async void LoadServerDatas()
        {
            #region 加载本站点下的巡检线路与巡检人员信息(考虑到下级站点,需要向服务器获取详细信息)

            var currentStationId = MainWindowViewModel.UserStation.StationId;
            var stationInvoker = new StationInvoker();
            var stationResponse = await Task.Factory.StartNew(() => stationInvoker.QueryRelatedStations(currentStationId, true, true, true));
            if (stationResponse.IsSuccessful)
            {
                Stations = stationResponse.Content.ToList();
            }
            else
            { LoadServerFailed(stationResponse.Message); return; }

            var userInvoker = new UserInvoker();
            var patrollersResponse = await Task.Factory.StartNew(() => userInvoker.QueryPatrollers(currentStationId, false));

            if (patrollersResponse.IsSuccessful)
            {
                Patrollers = patrollersResponse.Content.Select(u => new ItemViewModel<User>(u)).ToList();
                Patrollers.Insert(0, new ItemViewModel<User>(User.UndefineEmployee));
            }
            else if (patrollersResponse.Status == ApiResponseStatus.NONE_DATA)
            {
                Patrollers = new List<ItemViewModel<User>> { new ItemViewModel<User>(User.UndefineEmployee) };
            }
            else { LoadServerFailed(patrollersResponse.Message); return; }

            var routeInvoker = new RouteInvoker();
            var routeResponse = await Task.Factory.StartNew(() => routeInvoker.Query(currentStationId, true, true));
            if (routeResponse.IsSuccessful)
            {
                Routes = routeResponse.Content.Select(r => new ItemViewModel<Route>(r)).ToList();
            }
            else if (routeResponse.Status == ApiResponseStatus.NONE_DATA)
            {
                // With no routes, no plan can be created. The user either goes to route setup or
                // returns to the plan list; the form is not populated in either case.
                var result = await ShowConfirmDialog.Invoke("请先配置巡检线路,再新增巡检计划", "点击确定跳转到巡检线路配置界面");
                if (result == MessageDialogResult.Affirmative) { AppContentViewModel.Instance.ShowContent(ContentEnum.SetRoute); }
                else { AppContentViewModel.Instance.ShowContent(ContentEnum.SetPlan); }
                return;
            }
            else { LoadServerFailed(routeResponse.Message); return; }

            // Patroller and route are set before station because the station setter may replace
            // them with fallbacks when they are hidden. A plan without an employee looks up id 0,
            // and Find gives null when no entry matches.
            SelectedPatroller = Patrollers.Find(u => u.Data.Id == Plan.EmployeeId.GetValueOrDefault());
            SelectedRoute = Routes.FirstOrDefault(l => l.Data.Id == Plan.RouteId) ?? Routes[0];
            SelectedStation = Stations.FirstOrDefault(s => s.StationId == Plan.StationId) ?? Stations[0];
            #endregion
        }

        /// <summary>
        /// Close also navigates back to the plan list, so a load failure leaves the form.
        /// </summary>
        void LoadServerFailed(string failedMsg)
        {
            ShowMessageDialog.Invoke("数据加载失败,请稍后重试", failedMsg);
            Close();
        }


        /// <summary>
        /// IsLoading stays true while the request runs. Because &amp;&amp; short-circuits, time
        /// info is not checked when base info fails, and TimeInfoError keeps its previous message.
        /// A failed save keeps the form open so the user can retry.
        /// </summary>
        private async void Save()
        {
            IsLoading = true;

            if (VerifyBaseInfo() && VerifyTimeInfo())
            {
                var response = await Task.Factory.StartNew(() => IsEditMode ? PlanInvoker.PutData(Plan, null) : PlanInvoker.PostData(Plan));
                if (response.IsSuccessful)
                {
                    // The shown text is "saved successfully"; 3 and false are passed straight to
                    // ShowInfo.
                    AppStatusViewModel.Instance.ShowInfo("巡检计划保存成功", 3, false);
                    Close();
                }
                else { ShowMessageDialog.Invoke("巡检计划保存失败", response.Message); }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Runs the base close first, then reloads the plan list content.
        /// </summary>
        protected override void Close()
        {
            base.Close();
            AppContentViewModel.Instance.ShowContent(ContentEnum.SetPlan, null);//加载计划列表
        }


        public void OnSelectedStationChanged(Station selectedStation)
        {

        }
    }
}
