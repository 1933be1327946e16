/*
 * Edits one inspection device in a popup and can fill in its device id by reading it over the
 * serial port.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using PatrolModel.Setting;
using PatrolWebApi;
using System;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// 巡检设备
    /// </summary>
    public class DeviceInfoViewModel : BasePopupInfoViewModel<Device>, ISerialPortStateChangedListener
    {
        /// <summary>
        /// 读取设备号
        /// </summary>
        public DelegateCommand CReadDeviceId { get; set; }
        public DeviceInfoViewModel(Device device, bool isAdd) : base(isAdd, device, new DeviceInvoker(), "巡检设备")
        {
            // Reading is disabled while the port is writing; registering as a listener lets the
            // button's state refresh when writing starts or stops.
            CReadDeviceId = new DelegateCommand(ReadDeviceId, () => !SerialPortManager.Instance.IsWritting);
            SerialPortManager.Instance.AddListener(this);
        }
        async private void ReadDeviceId()
        {
            // Cleared first, so a failed read leaves no stale id behind.
            Data.DeviceId = null;
            var flow = await SerialPortUtil.Write(new GetDeviceID());
            if (flow.Check(-1))
            {
                Data.DeviceId = (flow as GetDeviceID).DeviceID;
            }
            else
            {
                ErrorInfo = "设备号读取失败:" + flow.ResultText;
                // The error text is shown and HideErrorWithDelay clears it again afterwards.
                HideErrorWithDelay(3);
            }
        }
        public void onPortWrittingStateChanged(bool isWrite)
        {
            CReadDeviceId.RaiseCanExecuteChanged();
        }
    }
}
