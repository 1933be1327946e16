/*
 * Patrol route information popup; overlay and close handling come from BasePopupView.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 巡检线路信息 (RouteInfoViewModel)
    /// </summary>
    public partial class RouteInfoView : BasePopupView
    {
        public RouteInfoView()
        {
            InitializeComponent();
        }
    }
}
