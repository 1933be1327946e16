// Paths: GET api/v1/LocationRecords/count?begin&end&stationId=N -> IList<LocationRecordCountDto>;
// GET api/v1/LocationRecords?begin&end&userId=N -> IList<LocationRecordDto>.
using System;
using System.Collections.Generic;
using PatrolWebApi.Dto.Location;

namespace PatrolWebApi
{
    /// <summary>
    /// 轨迹
    /// </summary>
    public class LocationRecordInvoker : ApiBaseInvoker<LocationRecordDto>
    {
        public override string API_URI { get { return @"api/v1/LocationRecords"; } }

        /// <summary>
        /// 机构下每个巡检员的轨迹数量.
        /// </summary>
        public ApiResponse<IList<LocationRecordCountDto>> GetCount(DateTime begin, DateTime end, long stationId)
        {
            // The count endpoint is a sub-path, so the query string is appended directly instead
            // of going through GetUri. Content is read as a list of count DTOs rather than as T.
            return ParseHttpResponse<IList<LocationRecordCountDto>>(PatrolHttpClient.GetAsync(API_URI + "/count?" + StationQuery(stationId, begin, end)));
        }

        /// <summary>
        /// 巡检员的轨迹点.
        /// </summary>
        public ApiResponse<IList<LocationRecordDto>> Query(DateTime begin, DateTime end, long userId)
        {
            // This filters by userId instead of stationId. The date pair is built first and userId
            // is added after it, giving api/v1/LocationRecords?begin=..&end=..&userId=7 through
            // GetDatas.
            var nvc = DateQuery(begin, end);
            nvc["userId"] = userId.ToString();
            return GetDatas(nvc);
        }
    }
}
