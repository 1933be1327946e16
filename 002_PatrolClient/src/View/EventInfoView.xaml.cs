/*
 * Event button information popup; the overlay and close handling come from BasePopupView.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 事件钮信息 (BasePopupInfoViewModel&lt;Event&gt;)
    /// </summary>
    public partial class EventInfoView : BasePopupView
    {
        public EventInfoView()
        {
            InitializeComponent();
        }
    }
}
