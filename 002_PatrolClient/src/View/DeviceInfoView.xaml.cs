/*
 * Device information popup; BasePopupView shows the overlay and wires the close action.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 巡检设备信息 (DeviceInfoViewModel)
    /// </summary>
    public partial class DeviceInfoView : BasePopupView
    {
        public DeviceInfoView()
        {
            InitializeComponent();
        }
    }
}
