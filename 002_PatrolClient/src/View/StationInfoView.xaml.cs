/*
 * Station information popup; the overlay and close action come from BasePopupView.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 站点信息 (BasePopupInfoViewModel&lt;Station&gt;)
    /// </summary>
    public partial class StationInfoView : BasePopupView
    {
        public StationInfoView()
        {
            InitializeComponent();
        }
    }
}
