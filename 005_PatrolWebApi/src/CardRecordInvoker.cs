// Paths: GET api/v1/CardRecords?deviceId=X -> object (Status 1 only when the device is registered to the
// caller's station); POST api/v1/CardRecords (List<CardRecord>) -> IList<PatrolRecord>.
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using PatrolModel.Records;

namespace PatrolWebApi
{
    /// <summary>
    /// 巡检机读卡记录上传
    /// </summary>
    public class CardRecordInvoker : ApiBaseInvoker<CardRecord>
    {
        public override string API_URI { get { return @"api/v1/CardRecords"; } }

        /// <summary>
        /// 权限验证: 巡检机是否已登记在本机构.
        /// </summary>
        public ApiResponse<object> CanPostDeviceRecord(string deviceId)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["deviceId"] = deviceId;
            return ParseHttpResponse<object>(PatrolHttpClient.GetAsync(GetUri(nvc)));
        }

        /// <summary>
        /// 上传USB读取的读卡记录, 返回生成的巡检记录.
        /// </summary>
        public ApiResponse<IList<PatrolRecord>> PostUsbRecords(List<CardRecord> records)
        {
            return ParseHttpResponse<IList<PatrolRecord>>(PatrolHttpClient.PostAsJsonAsync(API_URI, records));
        }
    }
}
