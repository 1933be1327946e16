// Paths: GET api/v1/Admins/reanalysis?stationId=N&begin&end -> object.
using System;
using PatrolModel.Account;

namespace PatrolWebApi
{
    public class AdminInvoker : ApiBaseInvoker<Admin>
    {
        public override string API_URI { get { return @"api/v1/Admins"; } }

        /// <summary>
        /// 重新分析时间段内的巡检结果.
        /// </summary>
        public ApiResponse<object> Reanalysis(long stationId, DateTime begin, DateTime end)
        {
            // Sends a GET to the reanalysis path, with the station and time range in the query
            // that StationQuery builds, and returns the parsed reply. The result value is an
            // untyped object.
            return ParseHttpResponse<object>(PatrolHttpClient.GetAsync(API_URI + "/reanalysis?" + StationQuery(stationId, begin, end)));
        }
    }
}
