/*
 * System initialization popup; BasePopupView supplies the overlay and close handling.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// SystemInitView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemInitView : BasePopupView
    {
        public SystemInitView()
        {
            InitializeComponent();
        }
    }
}
