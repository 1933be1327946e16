/*
 * Reads patrol records from a serial-port device and uploads them to the server. ReadRecord runs
 * in a fixed order: it gets the device ID and asks the server whether that device may post
 * records, reads all card records, converts and uploads them, clears the device, and then sets the
 * device clock to the PC time. A failure in any step up to the upload stops the run with a message
 * in InfoVM, so the device is cleared only after a successful upload. The view model listens to
 * the serial-port manager so the read command is disabled while the port is writing.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.Print;
using PatrolClient.Utils;
using PatrolModel;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Print;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PatrolWebApi;
using PatrolModel.Records;
using Telerik.Windows.Controls;
using PatrolModel.Extention;
using DravaRo.Flows;
using System.Windows;
using PatrolClient.View;

namespace PatrolClient.ViewModel
{
    class ReadPatrolViewModel : ExportableContentViewModel, ISerialPortStateChangedListener
    {
        #region Properties
        /// <summary>
        /// Holds the records the server returns after the upload, not the raw device records;
        /// export and print work from these.
        /// </summary>
        private ObservableCollection<PatrolRecord> _PatrolRecords = new ObservableCollection<PatrolRecord>();
        public ObservableCollection<PatrolRecord> PatrolRecords
        {
            get { return _PatrolRecords; }
            set { SetProperty(ref _PatrolRecords, value); }
        }

        public DelegateCommand CReadRecord { get; set; }

        public InfoViewModel InfoVM { get; set; } = new InfoViewModel();
        #endregion

        #region ctor
        public ReadPatrolViewModel()
        {
            SerialPortManager.Instance.AddListener(this);
            CReadRecord = new DelegateCommand(ReadRecord,
                ()=>
                {
                    // Reading is allowed only while the port is not writing;
                    // onPortWrittingStateChanged makes the command check this again.
                    return !SerialPortManager.Instance.IsWritting;
                });
        }
        #endregion
        
        #region Method
        /// <summary>
        /// An async void command handler, so callers cannot await it or see its outcome.
        /// </summary>
        public async void ReadRecord()
        {
            // Clears the log and the previous results so that records from an earlier run cannot
            // be exported after a failed read.
            InfoVM.Clear();
            PatrolRecords.Clear();

            #region Step1:Verify Logon privileges
            InfoVM.Append("正在验证操作权限...");
            var flow = await SerialPortUtil.Write(new GetDeviceID());
            if (!flow.Check(-1))
            {
                InfoVM.Append($"权限验证失败:{flow.ResultText}");
                return;
            }

            var cardRecInvoker = new CardRecordInvoker();
            // Uses the ID read just above; the cast relies on flow being the GetDeviceID instance
            // that was written.
            var response = cardRecInvoker.CanPostDeviceRecord((flow as GetDeviceID).DeviceID);
            if (!response.IsSuccessful)
            {
                InfoVM.Append($"权限验证失败:{response.Message}");
                return;
            }
            #endregion

            #region Step2:Read patrol records.
            InfoVM.Append(LanKey.PatrolDataReading);
            var result = await AppSerialPortUtil.GetAllCardRecords();
            if (!result.Check(-1))
            {
                InfoVM.Append(LanKey.PatrolDataReadFail, result.Result.ToLanString());
                return;
            }

            var records = (List<DeviceCardRecord>)result.Value;
            // An empty device ends the run here, with no upload, clear or time sync.
            if (records.Count == 0)
            {
                InfoVM.Append(LanKey.PatrolDataEmptyData);
                return;
            }
            InfoVM.Append(LanKey.PatrolDataReadSuccess);

            var cardRecords = new List<CardRecord>();
            records.ForEach(deviceCardRecord => cardRecords.Add(CardRecordExtension.CreateUsbRfidRecord(deviceCardRecord.Time, deviceCardRecord.Card, deviceCardRecord.Device)));

            InfoVM.Append("正在上传巡检数据...");
            // The progress value grows with the record count: for example, 50 records give 50 *
            // 200 = 10000.
            AppStatusViewModel.Instance.ShowProgress("上传巡检记录...", cardRecords.Count * 200);

            // The upload runs on a background task and is awaited, so the UI thread is not blocked
            // while it runs.
            var uploadResp = await Task.Factory.StartNew(() => cardRecInvoker.PostUsbRecords(cardRecords));
            if (!uploadResp.IsSuccessful)
            {
                InfoVM.Append($"巡检记录上传失败:{uploadResp.Message}");
                // Called on both the failure path and the success path after the upload.
                AppStatusViewModel.Instance.ShowCopyright(true);
                return;
            }
            InfoVM.Append($"巡检数据上传成功.");

            ShowMessageDialog("巡检数据上传成功", null);
            AppStatusViewModel.Instance.ShowCopyright(true);

            // Replaces the collection through the setter so change notification fires;
            // UpdateExportStatus then reads CanExport again.
            PatrolRecords = new ObservableCollection<PatrolRecord>(uploadResp.Content);
            UpdateExportStatus();
            #endregion

            #region Step3:Clear old patrol records.
            // The clear result is ignored, so the time sync below runs even if clearing failed.
            await ClearRecord();
            #endregion

            #region Step4:Calibration device time.
            InfoVM.Append("正在校准巡检机时间...");
            // DateTime.Now is read once for the write and again for the success message, so the
            // shown time can differ slightly from the time sent.
            var writeResult = await SerialPortUtil.Write(new SetDeviceTime(DateTime.Now));
            InfoVM.Append(writeResult.Check(-1)
                ? LanLoader.Load(LanKey.DeviceTestVerifyTimeSuccess, DateTime.Now)
                : LanLoader.Load(LanKey.DeviceTestVerifyTimeFail, writeResult.Result.ToLanString()));
            #endregion
        }

        /// <summary>
        /// Returns whether the clear succeeded, and reports either outcome both in the log and in
        /// the status bar.
        /// </summary>
        public async Task<bool> ClearRecord()
        {
            string text = LanLoader.Load(LanKey.PatrolDataClearing);
            InfoVM.Append(text);
            AppStatusViewModel.Instance.ShowProgress(text, 30000);

            var writeResult = await SerialPortUtil.Write(new ClearPatrolRecord());
            if (!writeResult.Check(-1))
            {
                string info = LanLoader.Load(LanKey.PatrolDataClearFail, writeResult.Result.ToLanString());
                InfoVM.Append(info);
                AppStatusViewModel.Instance.ShowError(info, 6, true);
            }
            else
            {
                string info = LanLoader.Load(LanKey.PatrolDataClearSuccess);
                InfoVM.Append(info);
                AppStatusViewModel.Instance.ShowInfo(info, 3, true);
            }
            return writeResult.Check(-1);
        }

        public void onPortWrittingStateChanged(bool isWrite)
        {
            // The callback is passed to the application dispatcher, so the command's can-execute
            // change is raised on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CReadRecord.RaiseCanExecuteChanged();
            }));
        }
        #endregion

        #region Export
        protected override string ExportFileName { get { return LanLoader.Load("MenuQueryRawData"); } }

        public override bool CanExport
        {
            // The null-conditional makes a null collection compare as false, as an empty one does.
            get { return PatrolRecords?.Count > 0; }
        }
        #endregion

        public override void Print(System.Windows.Controls.Control control)
        {
            // Assumes a RadGridView whose rows are PatrolRecord objects; each row is wrapped for
            // the report.
            var gridView = control as RadGridView;
            var reportModels = new List<PatrolRecordReportModel>();
            foreach (var item in gridView.Items)
            {
                reportModels.Add(new PatrolRecordReportModel((PatrolRecord)item));
            }
            StiReportUtil.ShowSimpleListReport<PatrolRecordReportModel>(
                "PatrolRecords.mrt",
                reportModels,
                LanLoader.Load("PatrolPrintTitle"),
                LanLoader.Load("PatrolPrintMessage", reportModels.Count)
                );
        }
    }
}
