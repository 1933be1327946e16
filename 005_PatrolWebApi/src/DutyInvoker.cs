// Paths: GET api/v1/Duties?stationId=N[&begin&end] -> IList<Duty> with PatrolResults;
// DELETE api/v1/Duties/init?stationId=N.
using System;
using System.Collections.Generic;
using PatrolModel.Records;

namespace PatrolWebApi
{
    /// <summary>
    /// 巡检结果(值班)
    /// </summary>
    public class DutyInvoker : ApiBaseInvoker<Duty>, IQueryStationInfo<Duty>
    {
        public override string API_URI { get { return @"api/v1/Duties"; } }

        public ApiResponse<IList<Duty>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            // Begin and end are forwarded, so a null bound is left out of the query and only the
            // other one limits the range. stationId is always sent.
            return GetDatas(StationQuery(stationId, begin, end));
        }
    }
}
