/*
 * Queries a station's plans through api/v1/Plans, adding the optional filters only when they are
 * set. It also gives IQueryStationInfo callers the unfiltered query.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using PatrolModel.Extension;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    public class PlanInvoker : ApiBaseInvoker<Plan>, IQueryStationInfo<Plan>
    {
        public override string API_URI {get {return @"api/v1/Plans";}}

        #region IQueryStationInfo 成员
        public ApiResponse<IList<Plan>> Query(long stationId, bool? isWeeklySchedule = default(bool?), int routeId = -1)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // A null isWeeklySchedule leaves the key out entirely; true or false are sent as True
            // or False.
            if (isWeeklySchedule!=null)
            {
                nvc["isWeeklySchedule"] = isWeeklySchedule.ToString();
            }
            // Only positive route ids are sent, so both the default -1 and 0 mean no route filter.
            if (routeId > 0)
            {
                nvc["routeId"] = routeId.ToString();
            }
            return GetDatas(nvc);
        }

        public ApiResponse<IList<Plan>> QueryDatasByStationId(long stationId, DateTime? begin = default(DateTime?), DateTime? end = default(DateTime?))
        {
            // The date range is ignored; only the station id is used.
            return Query(stationId);
        }

        #endregion
    }
}
