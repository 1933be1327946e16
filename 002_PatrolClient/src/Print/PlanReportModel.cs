/*
 * Flattens a patrol plan into a report row, turning times and periods into display strings and
 * whole minutes.
 */
using PatrolModel.Extension;
using PatrolModel.Setting;

namespace PatrolClient.Print
{
    class PlanReportModel
    {
        public int Id { get; set; }
        public string RouteName { get; set; }
        public string PlanName { get; set; }
        public string PlanType { get; set; }
        public string EmployeeName { get; set; }
        public string PatrolBegin { get; set; }
        public string PatrolEnd { get; set; }
        public int PatrolPeriod { get; set; }
        public int RestPeriod { get; set; }
        public int PatrolCount { get; set; }
        public string StationName { get; set; }

        public PlanReportModel(Plan plan)
        {
            Id = (int)plan.Id;
            RouteName = plan.Route?.Name;
            PlanName = plan.Name;
            PlanType = plan.GetScheduleTypeName();
            EmployeeName = plan.Employee.Name;
            // The backslash escapes the colon in the TimeSpan format, for example 08:30.
            PatrolBegin = plan.PatrolStart.ToString(@"hh\:mm");
            // A stop time with Days equal to 1 gets the next-day prefix, for example 1.02:30
            // becomes 次日02:30.
            PatrolEnd = (plan.PatrolStop.Days == 1 ? "次日" : "") + plan.PatrolStop.ToString(@"hh\:mm");
            // Minutes are truncated, so a 90.5-minute period becomes 90.
            PatrolPeriod = (int)plan.PatrolPeriod.TotalMinutes;
            RestPeriod = (int)plan.RestPeriod.TotalMinutes;
            PatrolCount = plan.PatrolCount;
            StationName = plan.Station?.Name;
        }
    }
}
