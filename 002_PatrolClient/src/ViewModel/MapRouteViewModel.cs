/*
 * Route list view model that sets IsMap and IsBLE and opens a modal map window for a route.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolClient.View.Custom;
using PatrolModel.Setting;

namespace PatrolClient.ViewModel
{
    public class MapRouteViewModel : BaseRoutesViewModel
    {
        public MapRouteViewModel()
        {
            IsMap = IsBLE = true;
            CShowRoute = new DelegateCommand<Route>(ShowRouteWindow);
        }

        private void ShowRouteWindow(Route route)
        {
            // A route with no places shows a message instead of opening the map.
            if (route.Places.Count <= 0)
            {
                ShowMessageDialog("无法打开地图,当前线路中没有巡检点", "请先添加巡检点,然后再设置巡检点位置");
                return;
            }
            var window = new MapWindow(route);
            window.ShowDialog();
        }
    }
}
