// Paths: GET api/v1/HitRecords?stationId=N[&begin&end]; POST api/v1/HitRecords (HitRecord[]) -> object.
using System;
using System.Collections.Generic;
using System.Net.Http;
using PatrolModel.Records;

namespace PatrolWebApi
{
    /// <summary>
    /// 敲击记录
    /// </summary>
    public class HitRecordInvoker : ApiBaseInvoker<HitRecord>, IQueryStationInfo<HitRecord>
    {
        public override string API_URI { get { return @"api/v1/HitRecords"; } }

        public ApiResponse<IList<HitRecord>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            // A null begin or end is simply omitted from the query.
            return GetDatas(StationQuery(stationId, begin, end));
        }

        /// <summary>
        /// This overloads, rather than overrides, the base PostData(T). The array is posted as one
        /// batch to API_URI, and the reply Content is read as an untyped object.
        /// </summary>
        public ApiResponse<object> PostData(HitRecord[] datas)
        {
            return ParseHttpResponse<object>(PatrolHttpClient.PostAsJsonAsync(API_URI, datas));
        }
    }
}
