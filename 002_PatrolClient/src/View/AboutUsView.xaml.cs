/*
 * Code-behind of the about popup; it only loads its markup.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// AboutUsView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsView : BasePopupView
    {
        public AboutUsView()
        {
            InitializeComponent();
        }
    }
}
