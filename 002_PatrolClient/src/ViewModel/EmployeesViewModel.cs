/*
 * Lists a station's users through the inherited settings view model: managers built with RoleType
 * 10 and patrollers with RoleType 11. Add, AddPatroller and Update each raise
 * DetailInfoPopupRequest with a UserInfoViewModel and reload from the popup's notification. The
 * view model registers with the SerialPortManager singleton, so the port's writing state
 * re-enables or disables the send command. After each load the rows are re-sorted. Only RoleType
 * 11 users are passed to the send dialog.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using MahApps.Metro.Controls.Dialogs;
using PatrolClient.Utils;
using PatrolModel;
using PatrolModel.Account;
using PatrolModel.Extention;
using PatrolWebApi;
using System;
using System.Linq;
using Telerik.Windows.Controls.GridView;
using PatrolClient.Print;
using System.Collections.ObjectModel;

namespace PatrolClient.ViewModel
{
    public class EmployeesViewModel : BasicSettingViewModel<User>, ISerialPortStateChangedListener
    {
        /// <summary>
        /// Returns a new UserInvoker on every access instead of caching one.
        /// </summary>
        public override IQueryStationInfo<User> Querier => new UserInvoker();
        public DelegateCommand CSendPatroller { get; set; }
        public DelegateCommand CAddPatroller { get; set; }
        /// <summary>
        /// Set once in the constructor; a missing station or station info gives false.
        /// </summary>
        public bool IsUseRfidDevice { get; set; }

        #region SendPatrollerPopupRequest
        public Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequest<Microsoft.Practices.Prism.Interactivity.InteractionRequest.INotification> SendPatrollerPopupRequest { get; private set; }

        #endregion

        public EmployeesViewModel() : base(new UserInvoker(), "巡检员")
        {
            IsUseRfidDevice = MainWindowViewModel.UserStation?.StationInfo?.RFID == true;
            // Registration is what makes SerialPortManager call onPortWrittingStateChanged below.
            SerialPortManager.Instance.AddListener(this);
            LoadDatas();
            // The command parameter is ignored, and the check runs against a template manager for
            // the selected station.
            this.CAdd = new DelegateCommand<User>(Add, user => MainWindowViewModel.User.CanAdd(InitialManager));
            // Patrollers can be added only while the selected station is a final station.
            this.CAddPatroller = new DelegateCommand(AddPatroller, () => AppStationsViewModel.Instance.SelectedStation.IsFinalStation);
            // Enabled only when at least one loaded user has RoleType 11 and the port is not
            // writing. A null Datas gives a null count, and null > 0 is false.
            this.CSendPatroller = new DelegateCommand(SendPatroller, () => this.Datas?.ToList().Count(u => u.RoleType == Role.Patroller) > 0 && !SerialPortManager.Instance.IsWritting);
            this.SendPatrollerPopupRequest = new Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequest<Microsoft.Practices.Prism.Interactivity.InteractionRequest.INotification>();
        }

        protected override (string, string) GetDeleteWarningText(User data)
        {
            return ("确定要删除巡检员:" + data.Name + "吗?", "删除后数据不可恢复,并且会删除巡检计划中的相应数据");
        }

        /// <summary>
        /// Builds a new User on each access, so every Add popup and CanAdd check gets its own
        /// instance.
        /// </summary>
        private User InitialManager =>
                    new User
                    {
                        RoleType = Role.Manager,
                        StationId = AppStationsViewModel.Instance.SelectedStation.StationId,
                        Station = AppStationsViewModel.Instance.SelectedStation,
                        UserInfo = new UserInfo()
                    };

        protected override void Add(User initData)
        {
            // The incoming argument is discarded and replaced with the manager template.
            initData = InitialManager;
            this.DetailInfoPopupRequest.Raise(new UserInfoViewModel(
                   initData, true, "管理员"),
                   notification => this.ReloadDatas(notification));
        }

        protected void AddPatroller()
        {
            var patrollerInit = new User
            {
                RoleType = Role.Patroller,
                StationId = AppStationsViewModel.Instance.SelectedStation.StationId,
                Station = AppStationsViewModel.Instance.SelectedStation,
                UserInfo = new UserInfo()
            };
            this.DetailInfoPopupRequest.Raise(new UserInfoViewModel(
                   patrollerInit, true, "巡检员"),
                   notification => this.ReloadDatas(notification));
        }

        protected override void Update(User newData)
        {
            this.DetailInfoPopupRequest.Raise(new UserInfoViewModel(
                                newData.Clone() as User, false, newData.IsManager ? "管理员" : "巡检员"),
                   notification => this.ReloadDatas(notification));
        }

        protected override void AfterLoadDatas(int responseStatus)
        {
            base.AfterLoadDatas(responseStatus);
            CUpdate.RaiseCanExecuteChanged();
            CSendPatroller.RaiseCanExecuteChanged();

            // Within one station, RoleType 10 sorts before 11, so managers list above patrollers.
            // For example, station level 1 comes before level 2 whatever the names. Every user
            // needs a non-null Station here.
            var orderedUser = DisplayDatas
                .OrderBy(u => u.Station.Level).ThenBy(u => u.Station.Name)
                .ThenBy(u => u.RoleType).ThenBy(u => u.Name);
            // Replaces DisplayDatas with a new collection rather than sorting the existing one.
            DisplayDatas = new ObservableCollection<User>(orderedUser);
        }

        public async void SendPatroller()
        {
            // A Negative answer cancels. The dialog texts come from LanLoader by key.
            if (await ShowConfirmDialog.Invoke(LanLoader.Load("WorkerSendToDeviceRequestTitle"), LanLoader.Load("WorkerSendToDeviceRequestMessage")) == MessageDialogResult.Negative) return;
            // The dialog gets a list made here from the RoleType 11 users.
            this.SendPatrollerPopupRequest.Raise(new SendPatrollerViewModel(this.Datas.Where(u => u.RoleType == Role.Patroller).ToList()));
        }

        public void onPortWrittingStateChanged(bool isWrite)
        {
            // Called by SerialPortManager when writing starts or stops, since CSendPatroller's
            // CanExecute reads IsWritting.
            CSendPatroller.RaiseCanExecuteChanged();
        }

        public override void OnSelectedStationChanged(Station selectedStation)
        {
            base.OnSelectedStationChanged(selectedStation);
            // Both commands' CanExecute read the selected station, so they are re-evaluated here.
            this.CAddPatroller.RaiseCanExecuteChanged();
            this.CAdd.RaiseCanExecuteChanged();
        }

        protected override string ExportFileName => "员工信息";
        public override void Print(System.Windows.Controls.Control control)
        {
            // The control must be a GridViewDataControl, and the report uses its Items in grid
            // order.
            var list = (control as GridViewDataControl).Items.Cast<User>().ToList();

            StiReportUtil.ShowSimpleListReport("Employees.mrt", list, LanLoader.Load("WorkerPrintTitle"), LanLoader.Load("WorkerPrintMessage", list.Count), false);
        }
    }
}
