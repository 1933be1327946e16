/*
 * The reader test popup: reads the reader's clock and compares it with this computer's, sets the
 * reader's clock to this computer's time (the confirm button), and runs the reader's LED and
 * buzzer tests. Every result is added as a line of InfoVM.
 */
using DravaRo;
using DravaRo.Flows;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using System;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Each action writes one command flow to the reader through SerialPortUtil and appends the
    /// outcome to InfoVM. All four commands are enabled only while the serial port is not writing.
    /// The class registers with SerialPortManager so that the buttons re-query this when the
    /// writing state changes.
    /// </summary>
    class DeviceTestViewModel : AbstractPopupViewModel, ISerialPortStateChangedListener
    {
        public InfoViewModel InfoVM { get; } = new InfoViewModel("测试结果");

        public DelegateCommand CReadTime { get; set; }
        public DelegateCommand CTestLed { get; set; }
        public DelegateCommand CTestBuzzer { get; set; }

        public DeviceTestViewModel()
        {
            Title = LanLoader.Load(LanKey.MenuSystemDeviceTest);
            ConfirmButtonText = "校准时间";
            // The popup's confirm button is reused to write this computer's time to the reader.
            CConfirm = new DelegateCommand(SetTime, CanWrite);
            CReadTime = new DelegateCommand(ReadTime, CanWrite);
            CTestLed = new DelegateCommand(() => Test(new TestLed(), "指示灯测试"), CanWrite);
            CTestBuzzer = new DelegateCommand(() => Test(new TestBuzzer(), "蜂鸣器测试"), CanWrite);
            SerialPortManager.Instance.AddListener(this);
        }

        private bool CanWrite()
        {
            return !SerialPortManager.Instance.IsWritting;
        }

        private async void ReadTime()
        {
            var flow = await SerialPortUtil.Write(new GetDeviceTime());
            if (!flow.Check(6))
            {
                InfoVM.Append($"读取巡检机时间失败: {flow.Result.ToLanString()}");
                return;
            }
            // Now is taken after the reply has arrived, so the time the read took is included in
            // the difference.
            var now = DateTime.Now;
            var deviceTime = (flow as GetDeviceTime).DeviceTime;
            // Positive when the reader is ahead of this computer, rounded to whole seconds: a
            // reader 2.6 seconds ahead gives 3, and 0.4 seconds either way counts as equal.
            var seconds = (int)Math.Round((deviceTime - now).TotalSeconds);
            InfoVM.Append($"巡检机时间: {deviceTime:yyyy-MM-dd HH:mm:ss}, 本机时间: {now:yyyy-MM-dd HH:mm:ss}, "
                + (seconds == 0 ? "时间一致" : $"相差 {seconds} 秒, 请校准时间"));
        }

        private async void SetTime()
        {
            // The same now is both sent to the reader and shown in the success line, so the
            // message states exactly the time that was written.
            var now = DateTime.Now;
            var flow = await SerialPortUtil.Write(new SetDeviceTime(now));
            InfoVM.Append(flow.Check(-1)
                ? LanLoader.Load(LanKey.DeviceTestVerifyTimeSuccess, now)
                : LanLoader.Load(LanKey.DeviceTestVerifyTimeFail, flow.Result.ToLanString()));
        }

        /// <summary>
        /// testFlow is the command to send; the result is read from the flow that Write returns.
        /// </summary>
        private async void Test(WriteFlow testFlow, string name)
        {
            var flow = await SerialPortUtil.Write(testFlow);
            InfoVM.Append(flow.Check() ? $"{name}成功" : $"{name}失败: {flow.Result.ToLanString()}");
        }

        public void onPortWrittingStateChanged(bool isWrite)
        {
            // Each of the four commands re-queries CanWrite when the port's writing state changes;
            // the isWrite argument itself is not used.
            CConfirm.RaiseCanExecuteChanged();
            CReadTime.RaiseCanExecuteChanged();
            CTestLed.RaiseCanExecuteChanged();
            CTestBuzzer.RaiseCanExecuteChanged();
        }
    }
}
