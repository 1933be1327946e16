using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using PatrolWebApi;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel
{
    class SystemInitViewModel : AbstractPopupViewModel
    {
       

        private bool initPlace;
        public bool InitPlace
        {
            get
            {
                return this.initPlace;
            }
            set
            {
                // Ticking places also ticks shifts, so a place reset is never requested without a
                // shift reset.
                if (value)
                {
                    InitPlan = true;
                }
                CConfirm.RaiseCanExecuteChanged();
                SetProperty(ref initPlace, value);
            }
        }

        private bool _InitPlan;
        public bool InitPlan
        {
            get
            {
                return this._InitPlan;
            }
            set
            {
                // An attempt to untick shifts is ignored while places is ticked, and the field
                // keeps its true value.
                if (!value && InitPlace)
                {
                    return;
                }
                SetProperty(ref _InitPlan, value);
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private bool _InitResult;
        public bool InitResult
        {
            get
            {
                return this._InitResult;
            }
            set
            {
                SetProperty(ref _InitResult, value);
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private bool _InitEvent;
        public bool InitEvent
        {
            get
            {
                return this._InitEvent;
            }
            set
            {
                SetProperty(ref _InitEvent, value);
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private bool _InitEmployee;
        public bool InitEmployee
        {
            get
            {
                return this._InitEmployee;
            }
            set
            {
                SetProperty(ref _InitEmployee, value);
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private bool _InitRecord;
        public bool InitRecord
        {
            get
            {
                return this._InitRecord;
            }
            set
            {
                SetProperty(ref _InitRecord, value);
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private bool _InitDevice;
        public bool InitDevice
        {
            get
            {
                return this._InitDevice;
            }
            set
            {
                SetProperty(ref _InitDevice, value);
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        public SystemInitViewModel()
        {
            Title = "系统初始化";
            ConfirmButtonText = "开始";

            CConfirm = new DelegateCommand(ReInit, () =>
            {
                // The command can run only while at least one category is selected, so ReInit
                // never starts with an empty selection.
                return InitResult || InitPlace || InitPlan || InitEmployee || InitEvent || InitRecord || InitDevice;
            });
        }
        public async void ReInit()
        {
            Finish();
            StringBuilder stringBuilder = new StringBuilder("将初始化以下数据:\n");
            // loc numbers only the selected items, in a fixed order. For example, ticking places
            // and events (places forcing shifts) gives 1 places, 2 shifts, 3 events.
            int loc = 1;
            if (InitPlace)
            {
                stringBuilder.Append($"{loc}. 地点信息(包括所有线路和地点信息)\n");
                loc++;
            }
            if (InitPlan)
            {
                stringBuilder.Append($"{loc}. 班次信息(包括按周和按月排班信息)\n");
                loc++;
            }
            if (InitEmployee)
            {
                stringBuilder.Append($"{loc}. 巡检员信息(将清除本站点下的现有巡检员,被清除的巡检员将无法登录系统)\n");
                loc++;
            }
            if (InitEvent)
            {
                stringBuilder.Append($"{loc}. 事件信息\n");
                loc++;
            }
            if (InitRecord)
            {
                stringBuilder.Append($"{loc}. 巡检记录\n");
                loc++;
            }
            if (InitResult)
            {
                stringBuilder.Append($"{loc}. 考核结果\n");
                loc++;
            }
            if (InitDevice)
            {
                stringBuilder.Append($"{loc}. 巡检机信息\n");
                loc++;
            }
            stringBuilder.Append("该操作无法撤销!");

            var result= await ShowConfirmDialog("确定要进行系统初始化吗?", stringBuilder.ToString());
            // Only an explicit negative answer cancels; any other result goes on to the reset.
            if (result== MahApps.Metro.Controls.Dialogs.MessageDialogResult.Negative) return;
            // The progress text stays until ShowCopyright below replaces it, which happens after
            // both success and failure.
            AppStatusViewModel.Instance.ShowProgress("正在初始化...请稍等");

            // Collects one line per failed category; it is written on the background task and read
            // only after the await completes.
            var builder = new StringBuilder();
            await Task.Factory.StartNew(() =>
            {
                string failMsg;
                if (InitPlace)
                {
                    // Routes are reset before places, and && stops at the first failure. So
                    // failMsg holds the message of whichever call failed, and places are not
                    // attempted when routes fail.
                    if (!(new RouteInvoker().Init(MainWindowViewModel.UserStation.StationId,out failMsg) && new PlaceInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                    {
                        builder.Append($"线路和地点信息初始化失败:{failMsg}\n");
                    }
                }

                // Each category is independent: a failure is recorded and the remaining selected
                // categories are still attempted.
                if (InitPlan && !(new PlanInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                {
                    builder.Append($"班次信息初始化失败:{failMsg}\n");
                }

                if (InitEmployee && !(new UserInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                {
                    builder.Append($"巡检员信息初始化失败:{failMsg}\n");
                }
                if (InitEvent && !(new EventInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                {
                    builder.Append($"巡检事件信息初始化失败:{failMsg}\n");
                }
                if (InitRecord && !(new PatrolRecordInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                {
                    builder.Append($"巡检记录初始化失败:{failMsg}\n");
                }
                if (InitResult && !(new DutyInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                {
                    builder.Append($"考核结果初始化失败:{failMsg}\n");
                }
                if (InitDevice && !(new DeviceInvoker().Init(MainWindowViewModel.UserStation.StationId, out failMsg)))
                {
                    builder.Append($"巡检机信息初始化失败:{failMsg}\n");
                }

            });

            // An empty report means every selected Init call returned true.
            if (builder.Length == 0)
            {
                MainWindowViewModel.Instance.ShowMessageDialog("系统初始化成功", "已清空所选的数据");
            }
            else
            {
                MainWindowViewModel.Instance.ShowMessageDialog("系统初始化失败", builder.ToString());
            }
            AppStatusViewModel.Instance.ShowCopyright(true);
        }
    }
}
