/*
 * Flattens a checkpoint into a row for the checkpoint list report.
 */
using PatrolModel.Setting;
using System;

namespace PatrolClient.Print
{
    class PlaceReportModel
    {
        public string StationName { get; set; }
        public string RouteName { get; set; }
        public int PlaceOrder { get; set; }
        public string PlaceName { get; set; }
        public string PlaceCard { get; set; }

        public PlaceReportModel(Place place)
        {
            // PlaceOrder takes the place's Index unchanged.
            PlaceOrder = place.Index;
            PlaceName = place.Name;
            PlaceCard = place.Card;
            StationName = place.Station?.Name;
        }
    }
}
