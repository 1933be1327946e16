/*
 * Reads hit records from the patrol device over the serial port, uploads them to the server
 * stamped with the user's station, and shows them in the grid. It can also clear the device's
 * records, reload stored records from the server, export and print. Progress and errors go to the
 * InfoVM log and the app status bar. The view model registers itself as a port listener, so the
 * read and clear commands are disabled while the port is writing.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using PatrolModel;
using PatrolModel.Records;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    class ReadHitViewModel : BaseQueryDataViewModel<HitRecord>, ISerialPortStateChangedListener
    {
        public ReadHitViewModel()
        {
            SerialPortManager.Instance.AddListener(this);

            ShowClearBtn = false;
            InfoVM = new InfoViewModel(null);
            Datas = new System.Collections.ObjectModel.ObservableCollection<HitRecord>();
            CReadHit = new DelegateCommand(ReadHit, () => !SerialPortManager.Instance.IsWritting);
            CShowHit = new DelegateCommand(LoadDatas);
            CClearHit = new DelegateCommand(ClearHit, () => !SerialPortManager.Instance.IsWritting);
        }

        public override IQueryStationInfo<HitRecord> Querier { get => new HitRecordInvoker(); }
        public InfoViewModel InfoVM { get; set; }
        public DelegateCommand CReadHit { get; set; }
        public DelegateCommand CShowHit { get; set; }
        public DelegateCommand CClearHit { get; set; }

        public async void ReadHit()
        {
            // Both are cleared first so the log and the grid show only this read.
            InfoVM.Clear();
            Datas.Clear();

            InfoVM.Append("正在读取敲击记录...");
            var reading = await AppSerialPortUtil.GetAllHitRecords();
            if (!reading.Check())
            {
                InfoVM.Append("敲击记录读取失败: " + reading.ResultText);
                return;
            }

            // After a successful check, the read value holds the device's records as a list.
            List<DeviceHitRecord> hitRecords = (List<DeviceHitRecord>)reading.Value;
            if (hitRecords.Count == 0)
            {
                InfoVM.Append("巡检机中没有敲击记录!!!");
                return;
            }

            InfoVM.Append("敲击记录读取成功.");
            List<HitRecord> uploadData = new List<HitRecord>();
            // Every uploaded record takes the logged-in user's station, not a station reported by
            // the device.
            var staId = MainWindowViewModel.UserStation.StationId;
            foreach (var h in hitRecords)
            {
                uploadData.Add(new HitRecord { Time = h.Time, Device = h.Device, StationId = staId });
            }

            InfoVM.Append("正在上传敲击记录...");
            AppStatusViewModel.Instance.ShowProgress("正在上传敲击记录...");
            // PostData runs on a pool task so the UI thread is not blocked during the upload.
            var uploading = await Task.Factory.StartNew(() => Invoker.PostData(uploadData.ToArray()));
            if (uploading.IsSuccessful)
            {
                InfoVM.Append("敲击记录上传成功!");
                AppStatusViewModel.Instance.ShowInfo("敲击记录上传成功!", 3, true);
                // Records are shown only after the server accepts them. The station object is
                // attached for display, and UpdateExportStatus refreshes CanExport now that Datas
                // has rows.
                uploadData.ForEach(h =>
                {
                    h.Station = MainWindowViewModel.UserStation;
                    Datas.Add(h);
                });
                UpdateExportStatus();
            }
            else
            {
                InfoVM.Append($"敲击记录上传失败:{uploading.Message}");
                AppStatusViewModel.Instance.ShowError($"敲击记录上传失败:{uploading.Message}", 6, true);
            }
        }
        private bool showClearHitBtn;
        public bool ShowClearBtn
        {
            get => showClearHitBtn;
            set => SetProperty(ref showClearHitBtn, value);
        }

        public async void ClearHit()
        {
            InfoVM.Append("正在清空敲击记录...");
            // Only the device is written to here; this method does not touch the records stored on
            // the server.
            var clearing = await SerialPortUtil.Write(new ClearHitRecord());
            if (!clearing.Check())
            {
                InfoVM.Append($"清除敲击记录失败: {clearing.ResultText}");
                return;
            }
            InfoVM.Append("敲击记录已清空");
        }

        /// <summary>
        /// Runs before the base load of stored records and resets the log for this query.
        /// </summary>
        protected override bool BeforeLoadDatas()
        {
            InfoVM.Clear();
            InfoVM.Append("正在读取已存储的敲击记录...");
            return base.BeforeLoadDatas();
        }

        public HitRecordInvoker Invoker = new HitRecordInvoker();

        /// <summary>
        /// Reports the load result after the base handling. No data shows as an error in the status
        /// bar, success appears only in the log, and any other status goes to both with the Error
        /// text.
        /// </summary>
        protected override void AfterLoadDatas(int responseStatus)
        {
            base.AfterLoadDatas(responseStatus);
            switch (responseStatus)
            {
                case ApiResponseStatus.NONE_DATA:
                    AppStatusViewModel.Instance.ShowError("当前站点没有敲击记录...");
                    break;
                case ApiResponseStatus.SUCCESSFUL:
                    InfoVM.Append("敲击记录读取成功.");
                    break;
                default:
                    InfoVM.Append("敲击记录读取失败:" + Error);
                    AppStatusViewModel.Instance.ShowError("敲击记录读取失败:" + Error);
                    break;
            }
        }

        /// <summary>
        /// Queued on the application dispatcher so the command refresh runs on the UI thread,
        /// whatever thread reports the port change.
        /// </summary>
        public void onPortWrittingStateChanged(bool isWrite)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CReadHit.RaiseCanExecuteChanged();
                CClearHit.RaiseCanExecuteChanged();
            })
            );
        }

        protected override string ExportFileName => LanLoader.Load("MenuQueryReadHit");

        // 表格显示的是 Datas
        public override bool CanExport => Datas?.Count > 0;

        public override void Print(Control control)
        {
            // Prints the records the grid holds as items and passes their count into the report
            // message.
            var hits = (control as Telerik.Windows.Controls.RadGridView).Items.Cast<HitRecord>().ToList();
            PatrolClient.Print.StiReportUtil.ShowSimpleListReport("Hits.mrt", hits, LanLoader.Load("HitPrintTitle"), LanLoader.Load("HitPrintMessage", hits.Count));
        }
    }
}
