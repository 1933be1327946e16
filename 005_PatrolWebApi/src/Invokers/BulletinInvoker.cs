using PatrolModel.Notificaton;
using System;
using System.Collections.Generic;
using System.Web;

namespace PatrolWebApi.Invokers
{
    /// <summary>
    /// 公告类
    /// </summary>
    public class BulletinInvoker : ApiBaseInvoker<Bulletin>, IQueryStationInfo<Bulletin>
    {
        public override string API_URI
        {
            get { return @"api/v1/Bulletins"; }
        }
        /// <summary>
        /// query invoker for the query in the station's admin pages.
        /// </summary>
        public ApiResponse<IList<Bulletin>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            return null;
        }
        /// <summary>
        /// Request for the user's bulletins.
        /// </summary>
        public ApiResponse<IList<Bulletin>> GetBulletin(long userId, bool isTemplate)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["userId"] = userId.ToString();
            nvc["isTemplate"] = isTemplate.ToString();
            return GetDatas(nvc);
        }
    }
}
