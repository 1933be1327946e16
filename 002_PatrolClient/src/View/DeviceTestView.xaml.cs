/*
 * Device test popup; closing and the main window overlay come from BasePopupView.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// DeviceTestView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceTestView : BasePopupView
    {
        public DeviceTestView()
        {
            InitializeComponent();
        }
    }
}
