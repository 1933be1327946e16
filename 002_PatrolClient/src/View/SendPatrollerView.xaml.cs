/*
 * Popup for sending patrollers to the reader; BasePopupView wires closing and overlay.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 发送巡检员到巡检机 (SendPatrollerViewModel)
    /// </summary>
    public partial class SendPatrollerView : BasePopupView
    {
        public SendPatrollerView()
        {
            InitializeComponent();
        }
    }
}
