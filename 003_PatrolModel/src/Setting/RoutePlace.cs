/*
 * A join row linking one Route to one Place by their IDs, together with a PlaceOrder number.
 */
using PatrolModel.App;

namespace PatrolModel.Setting
{
    public class RoutePlace
    {
        public long RouteId { get; set; }

        public long PlaceId { get; set; }

        public virtual Route Route { get; set; }

        public virtual Place Place { get; set; }

        public long PlaceOrder { get; set; }
    }
}
