/*
 * Reads a station's card-reading records from api/v1/Rfids through the base invoker.
 */
using System.Web;
using PatrolModel.Extension;
using PatrolModel.Records;
using System.Collections.Generic;

namespace PatrolWebApi
{
    public class RfidInvoker : ApiBaseInvoker<Rfid>
    {
        public override string API_URI
        {
            get { return @"api/v1/Rfids"; }
        }

        #region 查询读卡记录

        /// <summary>
        /// 查询读卡记录
        /// </summary>
        /// <param name="stationId">机构ID</param>
        /// <returns>读卡记录列表</returns>
        public ApiResponse<IList<Rfid>> Query(long stationId)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // Only stationId is sent, so the result has no date or user filter.
            return GetDatas(nvc);
        }



        #endregion

    }
}
