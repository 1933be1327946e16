/*
 * Lists patrol devices through the inherited settings view model. Adding or editing opens a
 * DeviceInfoViewModel popup and reloads from its notification. Deleting warns with the DeviceId,
 * and printing sends the grid's items to a list report.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolModel;
using PatrolModel.Setting;
using PatrolWebApi;
using System.Linq;
using Telerik.Windows.Controls.GridView;
using PatrolClient.Print;

namespace PatrolClient.ViewModel
{
    public class DeviceViewMoel : BasicSettingViewModel<Device>
    {
        public override IQueryStationInfo<Device> Querier => new DeviceInvoker();
        public DeviceViewMoel() : base(new DeviceInvoker(), "巡检设备")
        {
            // Data is loaded as soon as the view model is built.
            LoadDatas();
        }

        protected override void Add(Device initData)
        {
            // The argument is ignored, and each new Device starts with the current
            // SelectedStationId.
            initData = new Device { StationId = this.SelectedStationId };
            DetailInfoPopupRequest.Raise(new DeviceInfoViewModel(initData, true),
                notification => this.ReloadDatas(notification));
        }

        protected override void Update(Device oldData)
        {
            // The popup gets the result of Clone() and false as the mode flag, unlike Add's true.
            var deviceViewModel = new DeviceInfoViewModel(oldData.Clone() as Device, false);
            DetailInfoPopupRequest.Raise(deviceViewModel,
                notification => this.ReloadDatas(notification));
        }

        protected override (string, string) GetDeleteWarningText(Device device)
        {
            return ("是否要删除设备号为:" + device.DeviceId + "的设备?", "被删除的数据无法恢复.");
        }

        protected override string ExportFileName => "巡检设备";
        public override void Print(System.Windows.Controls.Control control)
        {
            var list = (control as GridViewDataControl).Items.Cast<Device>().ToList();
            // The control must be a GridViewDataControl, and the subtitle shows how many rows are
            // printed.
            StiReportUtil.ShowSimpleListReport("Devices.mrt", list, "巡检设备", $"总记录数: {list.Count.ToString()}", false);
        }
    }
}
