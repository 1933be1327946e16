/*
 * Writes alarm times to the reader: the start time of every duty of the checked plans becomes an
 * alarm item; the reader's alarms are cleared, then the checked times are set one by one.
 */
using DravaRo;
using DravaRo.Flows;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using PatrolModel.Extension;
using PatrolModel.Setting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Adds itself as a serial port listener in the constructor, so the confirm button re-checks
    /// whenever the port starts or stops writing.
    /// </summary>
    public class AlarmSettingViewModel : AbstractPopupViewModel, ISerialPortStateChangedListener
    {
        public ObservableCollection<PlanItem> Plans { get; set; }

        private ObservableCollection<AlarmItem> _Alarms;
        public ObservableCollection<AlarmItem> Alarms
        {
            get => _Alarms;
            set => SetProperty(ref _Alarms, value);
        }

        private Visibility _ShowProgress;
        public Visibility ShowProgress
        {
            get => _ShowProgress;
            set => SetProperty(ref _ShowProgress, value);
        }

        public AlarmSettingViewModel(List<Plan> plans)
        {
            Title = "设置巡检机闹铃";
            ConfirmButtonText = "写入巡检机";
            ShowProgress = Visibility.Collapsed;
            // Every plan starts checked, so the first alarm list holds the duty start times of all
            // plans.
            Plans = new ObservableCollection<PlanItem>(plans.Select(p => new PlanItem { Plan = p, IsSelect = true }));
            foreach (var planItem in Plans)
            {
                // Any property change of a plan item rebuilds the whole alarm list with new items,
                // which resets alarm checks the user changed.
                planItem.PropertyChanged += (s, e) => LoadAlarms();
            }
            // Enabled only when at least one alarm is checked, the port is not writing and no
            // write is in progress. LoadAlarms and the action given to each AlarmItem raise
            // CanExecuteChanged.
            CConfirm = new DelegateCommand(WriteAlarms, () => Alarms.Any(a => a.IsSelect)
                && !SerialPortManager.Instance.IsWritting && ShowProgress != Visibility.Visible);
            // This runs after CConfirm is built; until it runs Alarms is null, and the predicate's
            // Alarms.Any would throw.
            LoadAlarms();
            SerialPortManager.Instance.AddListener(this);
        }

        private void LoadAlarms()
        {
            var alarms = new List<AlarmItem>();
            // Only the time of day of each duty start is kept, and Contains uses AlarmItem's
            // equality to skip repeats.
            foreach (var dutyTime in Plans.Where(p => p.IsSelect).SelectMany(p => p.Plan.GetDutyTimes(null)))
            {
                var alarm = new AlarmItem(true, dutyTime.Item1.TimeOfDay, () => CConfirm?.RaiseCanExecuteChanged());
                if (!alarms.Contains(alarm))
                {
                    alarms.Add(alarm);
                }
            }
            // Sorted by time, so the slot numbers written later follow clock order.
            Alarms = new ObservableCollection<AlarmItem>(alarms.OrderBy(a => a.AlarmTime));
            CConfirm?.RaiseCanExecuteChanged();
        }

        private async void WriteAlarms()
        {
            ErrorInfo = null;
            // Progress is shown and the command re-checked before the first await, so a second
            // click cannot start another write.
            ShowProgress = Visibility.Visible;
            CConfirm.RaiseCanExecuteChanged();
            string errorStr = null;

            //  清空巡检机闹铃
            var flow = await SerialPortUtil.Write(new ClearAlarm());
            // New alarms are set only after the clear succeeds. Slots start at 0 and follow the
            // checked alarms in time order, e.g. checked 07:00 and 19:00 become slots 0 and 1.
            if (flow.Check())
            {
                var alarms = Alarms.Where(a => a.IsSelect).ToList();
                for (var i = 0; i < alarms.Count; i++)
                {
                    var setFlow = await SerialPortUtil.Write(new SetAlarm(i, alarms[i].AlarmTime.Value));
                    if (!setFlow.Check())
                    {
                        errorStr = setFlow.Result.ToLanString();
                        // The first failed slot stops the loop, and the slots already written stay
                        // on the reader.
                        break;
                    }
                }
            }
            else
            {
                errorStr = flow.Result.ToLanString();
            }

            if (errorStr == null)
            {
                // On success the popup closes as finished; progress stays visible because the
                // window is gone.
                Finish();
                AppStatusViewModel.Instance.ShowInfo("闹铃设置成功", 3);
                return;
            }
            // On failure the popup stays open with progress hidden and the error shown, so the
            // user can retry.
            ShowProgress = Visibility.Collapsed;
            ErrorInfo = "闹铃设置失败:" + errorStr;
            CConfirm.RaiseCanExecuteChanged();
        }

        public void onPortWrittingStateChanged(bool isWrite)
        {
            CConfirm.RaiseCanExecuteChanged();
        }
    }
}
