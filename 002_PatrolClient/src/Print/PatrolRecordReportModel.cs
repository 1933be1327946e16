/*
 * Flattens a patrol record into one report row of plain properties. When a list of these is passed
 * to StiReportUtil.ShowSimpleListReport, each property becomes a column.
 */
using PatrolModel.Records;
using System;

namespace PatrolClient.Print
{
    class PatrolRecordReportModel
    {
        public DateTime PatrolTime { get; set; }
        public string DeviceId { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeCard { get; set; }
        public string RouteName { get; set; }
        public int PlaceOrder { get; set; }
        public string PlaceName { get; set; }
        public string PlaceCard { get; set; }
        public string EventName { get; set; }
        public string StationName { get; set; }

        public PatrolRecordReportModel(PatrolRecord pr)
        {
            PatrolTime = pr.PlaceTime;
            DeviceId = pr.Device;
            EmployeeName = pr.EmployeeName;
            EmployeeCard = pr.EmployeeCard;
            RouteName = pr.RouteName;
            PlaceName = pr.PlaceName;
            PlaceCard = pr.PlaceCard;
            // Events are turned into a single text value by the record's GetTextEvents.
            EventName = pr.GetTextEvents();
            // A record with no Station gives a null StationName.
            StationName = pr.Station?.Name;
        }
    }
}
