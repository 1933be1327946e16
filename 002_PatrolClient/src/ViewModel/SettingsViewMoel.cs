/*
 * Edits the client's query settings and, for system managers, the station's interval for ignoring
 * repeated patrol records. Local values are copied from SettingManager at construction. Save first
 * pushes a changed interval to the server, then writes the local values to the ini file. IsSaving
 * disables the confirm command while a save runs.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Settings;
using PatrolModel.Account;
using PatrolModel.Group;
using PatrolWebApi;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel
{
    public class SettingsViewMoel : AbstractPopupViewModel
    {
        private readonly StationInfoInvoker StationInfoInvoker = new StationInfoInvoker();

        private int _RecordQueryPeriod;
        private int _ResultQueryPeriod;
        private int _ChartQueryPeriod;
        private bool _AutoQuery;
        private bool _AutoUpdate;
        private bool _ShowReadCardSettings;
        private bool _IgnoreRepeatRecords;
        private int _RepeatRecordIntervals;
        private bool _IsSaving;

        public int RecordQueryPeriod { get => _RecordQueryPeriod; set => SetProperty(ref _RecordQueryPeriod, value); }
        public int ResultQueryPeriod { get => _ResultQueryPeriod; set => SetProperty(ref _ResultQueryPeriod, value); }
        public int ChartQueryPeriod { get => _ChartQueryPeriod; set => SetProperty(ref _ChartQueryPeriod, value); }
        public bool AutoQuery { get => _AutoQuery; set => SetProperty(ref _AutoQuery, value); }
        public bool AutoUpdate { get => _AutoUpdate; set => SetProperty(ref _AutoUpdate, value); }
        public bool ShowReadCardSettings { get => _ShowReadCardSettings; set => SetProperty(ref _ShowReadCardSettings, value); }
        public bool IgnoreRepeatRecords
        {
            get => _IgnoreRepeatRecords;
            set
            {
                SetProperty(ref _IgnoreRepeatRecords, value);
                // Turning the option on sets the interval to 10 and turning it off sets it to 0,
                // which overwrites any value entered before.
                RepeatRecordIntervals = value ? 10 : 0;
            }
        }
        public int RepeatRecordIntervals { get => _RepeatRecordIntervals; set => SetProperty(ref _RepeatRecordIntervals, value); }

        public DelegateCommand CReset { get; set; }

        public bool IsSaving
        {
            get => _IsSaving;
            set
            {
                SetProperty(ref _IsSaving, value);
                // Disables or re-enables the confirm button as soon as saving starts or ends, so
                // CConfirm must already exist when this setter runs.
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        #region 构造函数
        public SettingsViewMoel()
        {
            Title = "设置";
            LoadSettings();
            // CConfirm is created here, before any code sets IsSaving, so that setter never meets
            // a null command.
            CConfirm = new DelegateCommand(Save, () => !IsSaving);

            if (MainWindowViewModel.User.RoleType == Role.SystemManager)
            {
                ShowReadCardSettings = true;
                RepeatRecordIntervals = MainWindowViewModel.UserStation.StationInfo.PatrolRecordSaveIntervals;
                // The field is written directly because the setter would replace the server's
                // interval, for example 30, with 10.
                this._IgnoreRepeatRecords = RepeatRecordIntervals > 0;
            }
        }
        #endregion

        /// <summary>
        /// 保存修改的设置
        /// </summary>
        private async void Save()
        {
            IsSaving = true;
            // The server is contacted only for managers, and only when the interval differs from
            // the station's current value.
            if (ShowReadCardSettings && MainWindowViewModel.UserStation.StationInfo.PatrolRecordSaveIntervals != RepeatRecordIntervals)
            {
                // Works on a clone, so the shared station info changes only after the server
                // accepts the update, and then it takes the server's returned copy.
                var stationInfo = MainWindowViewModel.UserStation.StationInfo.Clone() as StationInfo;
                stationInfo.PatrolRecordSaveIntervals = RepeatRecordIntervals;
                // The request runs on a worker thread so the UI stays responsive while it is
                // awaited.
                var restStationInfoResponse = await Task.Run(() => StationInfoInvoker.PutData(stationInfo));
                if (restStationInfoResponse.IsSuccessful)
                {
                    MainWindowViewModel.UserStation.StationInfo = restStationInfoResponse.Content;
                }
                else
                {
                    // On failure the popup closes and none of the local settings are saved.
                    ShowMessageDialog("保存失败", restStationInfoResponse.Message);
                    Finish();
                    IsSaving = false;
                    return;
                }
            }
            SettingManager.Instance.RecordQueryPeriod = RecordQueryPeriod;
            SettingManager.Instance.ResultQueryPeriod = ResultQueryPeriod;
            SettingManager.Instance.ChartQueryPeriod = ChartQueryPeriod;
            SettingManager.Instance.AutoQuery = AutoQuery;
            SettingManager.Instance.AutoUpdate = AutoUpdate;
            // The ini file is written only after all five values have been assigned.
            SettingManager.Instance.SaveIniFileData();
            Finish();
            IsSaving = false;
        }

        private void LoadSettings()
        {
            RecordQueryPeriod = SettingManager.Instance.RecordQueryPeriod;
            ResultQueryPeriod = SettingManager.Instance.ResultQueryPeriod;
            ChartQueryPeriod = SettingManager.Instance.ChartQueryPeriod;
            AutoQuery = SettingManager.Instance.AutoQuery;
            AutoUpdate = SettingManager.Instance.AutoUpdate;
        }
    }
}
