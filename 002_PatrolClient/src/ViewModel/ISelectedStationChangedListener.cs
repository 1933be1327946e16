using PatrolModel.Account;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// A screen that follows the station picked in the side tree (AppStationsViewModel).
    /// </summary>
    public interface ISelectedStationChangedListener
    {
        void OnSelectedStationChanged(Station selectedStation);
    }
}
