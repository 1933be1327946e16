/*
 * Lists a station's monthly schedules from api/v1/ScheduleMonthlies, optionally narrowed to one
 * plan.
 */
using System.Web;
using PatrolModel.Extension;
using PatrolModel.Records;
using System.Collections.Generic;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    public class ScheduleMonthlyInvoker : ApiBaseInvoker<ScheduleMonthly>
    {
        public override string API_URI
        {
            get { return @"api/v1/ScheduleMonthlies"; }
        }
        #region QUERY
        public ApiResponse<IList<ScheduleMonthly>> Query(long stationId, int planId = -1)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // Only the exact default of -1 means no plan filter; 0 or any other negative value is
            // still sent as planId.
            if (planId != -1)
            {
                nvc["planId"] = planId.ToString();
            }
            return GetDatas(nvc);
        }

        #endregion
    }
}
