// Paths: GET api/v1/OperateLogs?stationId=N[&begin&end] -> IList<OperateLog>.
using System;
using System.Collections.Generic;
using PatrolModel.Records;

namespace PatrolWebApi
{
    /// <summary>
    /// 操作日志
    /// </summary>
    public class OperateLogInvoker : ApiBaseInvoker<OperateLog>, IQueryStationInfo<OperateLog>
    {
        public override string API_URI { get { return @"api/v1/OperateLogs"; } }

        public ApiResponse<IList<OperateLog>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            // The range is passed through, so either bound may be null and is then not sent. The
            // reply is the whole list for the station within that range.
            return GetDatas(StationQuery(stationId, begin, end));
        }
    }
}
