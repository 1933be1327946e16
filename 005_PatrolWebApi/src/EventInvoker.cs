// Paths: GET api/v1/Events?stationId=N (begin/end not sent); POST/PUT api/v1/Events (Event);
// DELETE api/v1/Events?Id=N; DELETE api/v1/Events/init?stationId=N;
// POST api/v1/Events/batch (List<Event>) -> IList<BatchPostResponse>; on failure Status != 1 and
// Message = JSON array [{"Card":..,"Error":..}] (the same shape as api/v1/Routes/batch).
using System;
using System.Collections.Generic;
using System.Net.Http;
using PatrolModel.Extension;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    /// <summary>
    /// 事件钮
    /// </summary>
    public class EventInvoker : ApiBaseInvoker<Event>, IQueryStationInfo<Event>
    {
        public override string API_URI { get { return @"api/v1/Events"; } }

        public ApiResponse<IList<Event>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            return GetDatas(StationQuery(stationId));
        }

        /// <summary>
        /// 批量添加. 失败时 Message 为各卡号错误的 JSON 数组.
        /// </summary>
        public ApiResponse<IList<BatchPostResponse>> BatchPost(List<Event> events)
        {
            return ParseHttpResponse<IList<BatchPostResponse>>(PatrolHttpClient.PostAsJsonAsync(API_URI + "/batch", events));
        }
    }
}
