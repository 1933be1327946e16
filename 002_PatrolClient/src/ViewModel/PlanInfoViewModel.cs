/*
 * Backs the popup for adding or editing one patrol shift (plan). The constructor wraps routes and
 * employees in showable items, puts a placeholder employee at the top and restores the plan's
 * selections. Choosing a station then filters which routes and employees are offered. Start, stop
 * and the period properties drive the derived next-day flag and patrol count. On confirm, the UI
 * choices are copied into the plan, checked by the verifier and sent through the base add or
 * update logic.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using PatrolModel;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Setting;
using PatrolModel.Verify;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatrolClient.ViewModel
{
    class PlanInfoViewModel : BasePopupInfoViewModel<Plan>
    {
        public PlanInfoViewModel(bool isAdd, Plan plan, List<Station> stations, List<Route> routes, List<User> employees)
            : base(isAdd, plan, new PlanInvoker(), "巡检班次")
        {
            Stations = stations;
            Routes = routes.Select(r => new ItemViewModel<Route>(r)).ToList();
            Employees = employees.Select(u => new ItemViewModel<User>(u)).ToList();

            // The placeholder lets a shift have no assigned employee; UpdatePlanFromUI turns it
            // back into a null EmployeeId.
            Employees.Insert(0, new ItemViewModel<User>(User.UndefineEmployee));

            // Route and employee are chosen before the station because the station setter reads
            // both lists and the current employee to hide entries that don't belong.
            SelectedEmployee = Employees.Find(u => u.Data.Id == plan.EmployeeId.GetValueOrDefault());
            SelectedRoute = Routes.FirstOrDefault(l => l.Data.Id == plan.RouteId) ?? Routes[0];
            SelectedStation = Stations.FirstOrDefault(s => s.StationId == plan.StationId);
            Start = plan.PatrolStart;
            Stop = plan.PatrolStop;

            // When editing, confirm runs this class's UpdateInfo, with its confirmation dialog, in
            // place of the base command.
            if (!isAdd)
            {
                this.CConfirm = new DelegateCommand(() =>
                {
                    UpdateInfo();
                });
            }
        }

        private PlanVerifier Verifier = new PlanVerifier();
        public List<Station> Stations { get; set; }
        public List<ItemViewModel<Route>> Routes { get; set; }
        public List<ItemViewModel<User>> Employees { get; set; }

        private Station _SelectedStation;
        public Station SelectedStation
        {
            get => _SelectedStation;
            set
            {
                SetProperty(ref _SelectedStation, value);

                // Only routes of the chosen station stay visible; a selected route from another
                // station is dropped, and it is later saved as RouteId -1.
                foreach (var r in Routes)
                {
                    r.IsShow = value.StationId == r.Data.StationId;
                }

                if (SelectedRoute?.IsShow == false)
                {
                    SelectedRoute = null;
                }

                var relatedIds = value.GetRelatedStations(true, true, true).Select(s => s.StationId);
                // Employees are shown when their station is among the related stations; the
                // placeholder is skipped, so it keeps its state and stays available as the
                // fallback below.
                foreach (var e in Employees.Where(e => e.Data.Id != User.UndefineEmployeeId))
                {
                    e.IsShow = relatedIds.Contains(e.Data.StationId);
                }

                if (!SelectedEmployee.IsShow)
                {
                    SelectedEmployee = Employees.FirstOrDefault(e => e.Data.Id == User.UndefineEmployeeId);
                }
            }
        }

        private ItemViewModel<Route> _SelectRoute;
        public ItemViewModel<Route> SelectedRoute
        {
            get => _SelectRoute;
            set => SetProperty(ref _SelectRoute, value);
        }

        private ItemViewModel<User> _SelectEmployee;
        public ItemViewModel<User> SelectedEmployee
        {
            get => _SelectEmployee;
            set => SetProperty(ref _SelectEmployee, value);
        }

        private TimeSpan _Start;
        public TimeSpan Start
        {
            get => _Start;
            set
            {
                SetProperty(ref _Start, value);
                OnPropertyChanged("ShowNextDay");
                OnPropertyChanged("PatrolCount");
            }
        }

        private TimeSpan _Stop;
        public TimeSpan Stop
        {
            get => _Stop;
            set
            {
                SetProperty(ref _Stop, value);
                OnPropertyChanged("ShowNextDay");
                OnPropertyChanged("PatrolCount");
            }
        }

        /// <summary>
        /// Visible when the shift crosses midnight, either because stop is not after start or
        /// because stop carries one whole day, such as 1.06:00.
        /// </summary>
        public System.Windows.Visibility ShowNextDay
        {
            get => Stop <= Start || Stop.Days == 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Minutes are stored as a TimeSpan, so 90 becomes 1:30, and reading back truncates to
        /// whole minutes.
        /// </summary>
        public int PatrolPeriodMinute
        {
            get => (int)Data.PatrolPeriod.TotalMinutes;
            set
            {
                Data.PatrolPeriod = new TimeSpan(0, value, 0);
                OnPropertyChanged("RestPeriodMinute");
                OnPropertyChanged("PatrolCount");
            }
        }

        public int RestPeriodMinute
        {
            get => (int)Data.RestPeriod.TotalMinutes;
            set
            {
                Data.RestPeriod = new TimeSpan(0, value, 0);
                OnPropertyChanged("RestPeriodMinute");
                OnPropertyChanged("PatrolCount");
            }
        }

        private int _PatrolCount;
        /// <summary>
        /// Counts cycles of patrol plus rest that fit in the shift, counting a partial last cycle.
        /// Example: start 22:00 and stop 06:00 wrap to 30:00, an 8 h span of 28800 s. With a 45 min
        /// patrol and 0 rest the period is 2700 s, so there are 10 full cycles plus a remainder of
        /// 1800 s, giving 11. Equal start and stop give 24 h and return 0, as does a zero patrol
        /// period.
        /// </summary>
        public int PatrolCount
        {
            get
            {
                var iEnd = Stop;
                var iStart = Start;
                if (Stop <= Start)
                {
                    iEnd = Stop.Add(TimeSpan.FromDays(1));
                }

                var diff = iEnd.Subtract(iStart).TotalSeconds;

                if (diff <= 0 || diff >= 24 * 3600 || PatrolPeriodMinute * 60 <= 0)
                    return 0;

                var period = PatrolPeriodMinute * 60 + RestPeriodMinute * 60;
                return (int)(diff / period) + (diff % period > 1 ? 1 : 0);
            }
            set => SetProperty(ref _PatrolCount, value);
        }

        public override bool AddInfo()
        {
            UpdatePlanFromUI();
            if (!Verifier.VerifyPara(Data, out var err))
            {
                ErrorInfo = err;
                return false;
            }
            return base.AddInfo();
        }

        /// <summary>
        /// Copies the selections into the plan: no route gives -1, and the placeholder employee
        /// gives null.
        /// </summary>
        private void UpdatePlanFromUI()
        {
            Data.StationId = SelectedStation.StationId;
            Data.RouteId = SelectedRoute?.Data.Id ?? -1;
            Data.EmployeeId = SelectedEmployee.Data.Id == User.UndefineEmployeeId ? null : (long?)SelectedEmployee.Data.Id;
            Data.PatrolStart = Start;
            Data.PatrolStop = Stop;
        }

        public async void UpdateInfo()
        {
            UpdatePlanFromUI();
            if (!Verifier.VerifyPara(Data, out var err))
            {
                ErrorInfo = err;
                return;
            }

            // The popup is hidden while the dialog is open and shown again afterwards; declining
            // closes it through Finish without saving.
            Hide();

            var result = await ShowConfirmDialog("确定要修改班次信息吗?", "将重新生成该班次今天的值班表...");
            Show();
            if (result == MessageDialogResult.Affirmative)
            {
                if (base.UpdateInfo())
                    AppStatusViewModel.Instance.ShowInfo("班次信息修改成功,已重新生成该班次今天的值班表");
            }
            else
            {
                this.Finish();
            }
        }
    }
}
