/*
 * Lists a station's weekly schedules from api/v1/ScheduleWeeklies, optionally narrowed to one
 * plan.
 */
using System.Web;
using PatrolModel.Extension;
using PatrolModel.Records;
using System.Collections.Generic;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    public class ScheduleWeeklyInvoker : ApiBaseInvoker<ScheduleWeekly>
    {
        public override string API_URI
        {
            get { return @"api/v1/ScheduleWeeklies"; }
        }
        #region QUERY
        public ApiResponse<IList<ScheduleWeekly>> Query(long stationId, int planId = -1)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // Only a planId of exactly -1 is left out; any other value, including 0, is added to
            // the query.
            if (planId != -1)
            {
                nvc["planId"] = planId.ToString();
            }
            return GetDatas(nvc);
        }
        #endregion
    }
}
