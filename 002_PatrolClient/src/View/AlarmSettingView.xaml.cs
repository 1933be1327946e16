/*
 * Popup code-behind that only loads markup; BasePopupView handles overlay and closing.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 写入巡检机闹铃 (AlarmSettingViewModel)
    /// </summary>
    public partial class AlarmSettingView : BasePopupView
    {
        public AlarmSettingView()
        {
            InitializeComponent();
        }
    }
}
