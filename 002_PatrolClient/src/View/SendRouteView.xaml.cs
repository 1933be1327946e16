/*
 * Popup for sending routes and places; BasePopupView wires closing and overlay.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 发送巡检线路与巡检点到巡检机 (SendRouteViewModel)
    /// </summary>
    public partial class SendRouteView : BasePopupView
    {
        public SendRouteView()
        {
            InitializeComponent();
        }
    }
}
