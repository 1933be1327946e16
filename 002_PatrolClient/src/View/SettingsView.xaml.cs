/*
 * Settings popup; its code-behind only loads markup, and BasePopupView handles closing.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// SettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsView : BasePopupView
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
