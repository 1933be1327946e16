// Paths: GET api/v1/PatrolRecords?stationId=N[&begin&end]; with attachments only:
// GET api/v1/PatrolRecords?stationId=N[&begin&end]&withAttachments=True (records with Station filled);
// DELETE api/v1/PatrolRecords/init?stationId=N.
using System;
using System.Collections.Generic;
using PatrolModel.Records;

namespace PatrolWebApi
{
    /// <summary>
    /// 巡检记录
    /// </summary>
    public class PatrolRecordInvoker : ApiBaseInvoker<PatrolRecord>, IQueryStationInfo<PatrolRecord>
    {
        public override string API_URI { get { return @"api/v1/PatrolRecords"; } }

        public ApiResponse<IList<PatrolRecord>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            // Both bounds are forwarded, and a null one is left out of the query.
            return GetDatas(StationQuery(stationId, begin, end));
        }

        /// <summary>
        /// 查询带附件的巡检记录.
        /// </summary>
        public ApiResponse<IList<PatrolRecord>> QueryDatasWithAttachmentsByStationId(long stationId, DateTime? begin, DateTime? end)
        {
            // Unlike QueryDatasByStationId, the range has no defaults here, so callers must pass
            // both bounds, though either may be null.
            var nvc = StationQuery(stationId, begin, end);
            // true.ToString() gives True, so the query ends in &withAttachments=True after
            // StationQuery's keys.
            nvc["withAttachments"] = true.ToString();
            return GetDatas(nvc);
        }
    }
}
