/*
 * Patrol place information popup; BasePopupView supplies the overlay and the close action.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 巡检点信息 (PlaceInfoViewModel)
    /// </summary>
    public partial class PlaceInfoView : BasePopupView
    {
        public PlaceInfoView()
        {
            InitializeComponent();
        }
    }
}
