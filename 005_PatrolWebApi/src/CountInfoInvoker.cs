// Paths: GET api/v1/CountInfos/employee?stationId=N&begin&end -> CountInfo;
// GET api/v1/CountInfos/route?stationId=N&begin&end -> CountInfo.
using System;
using PatrolModel.App;

namespace PatrolWebApi
{
    /// <summary>
    /// 统计
    /// </summary>
    public class CountInfoInvoker : ApiBaseInvoker<CountInfo>
    {
        public override string API_URI { get { return @"api/v1/CountInfos"; } }

        /// <summary>
        /// Both dates are required here and are always sent, unlike the nullable ranges of the
        /// other invokers.
        /// </summary>
        public ApiResponse<CountInfo> QueryEmployeeCountInfos(long stationId, DateTime begin, DateTime end)
        {
            return Query("/employee", stationId, begin, end);
        }

        public ApiResponse<CountInfo> QueryRouteCountInfos(long stationId, DateTime begin, DateTime end)
        {
            return Query("/route", stationId, begin, end);
        }

        private ApiResponse<CountInfo> Query(string path, long stationId, DateTime begin, DateTime end)
        {
            // The path is built by hand because GetUri cannot insert a sub-path. Station 5 on
            // /route gives api/v1/CountInfos/route?begin=..&end=..&stationId=5.
            return ParseHttpResponse<CountInfo>(PatrolHttpClient.GetAsync(API_URI + path + "?" + StationQuery(stationId, begin, end)));
        }
    }
}
