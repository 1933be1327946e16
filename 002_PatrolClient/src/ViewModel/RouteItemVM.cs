/*
 * One route row of the route screen with its places; each PlaceItemVM knows its route row, so a
 * place can be edited, moved or deleted from the row it is shown in.
 */
using PatrolModel.Setting;
using System.Collections.Generic;
using System.Linq;

namespace PatrolClient.ViewModel
{
    public class RouteItemVM
    {
        public Route Route { get; }

        public List<PlaceItemVM> Places { get; }

        public RouteItemVM(Route route)
        {
            Route = route;
            Places = route.Places?.Select(p => new PlaceItemVM(p, this)).ToList() ?? new List<PlaceItemVM>();
        }
    }

    public class PlaceItemVM
    {
        public Place Place { get; }

        public RouteItemVM RouteItemVM { get; }

        public PlaceItemVM(Place place, RouteItemVM routeItemVM)
        {
            Place = place;
            RouteItemVM = routeItemVM;
        }
    }
}
