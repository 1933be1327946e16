/*
 * Client for api/v1/Stations. It fetches all stations, one station with or without its children,
 * the stations related to a given one, and the stations tied to an agent. QueryDatasByStationId
 * adapts the single-station call to the list shape of IQueryStationInfo by wrapping the station
 * tree in a one-item list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PatrolModel.Account;
using PatrolModel.Extension;

namespace PatrolWebApi
{
    /// <summary>
    /// 机构查询封装类
    /// </summary>
    public class StationInvoker : ApiBaseInvoker<Station>, IQueryStationInfo<Station>
    {
        public override string API_URI
        {
            get
            {
                return @"api/v1/Stations";
            }
        }



        #region IQuery<Station> 成员

        public ApiResponse<IList<Station>> QueryAllStations(bool includeChildStations = false)
        {
            // Passes no query collection at all, so the request carries no parameters.
            return GetDatas(null);
        }
        public ApiResponse<Station> QueryStation(long stationId, bool includeChildStations = false)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // Sent as True or False, so the server decides whether the station comes with its
            // children.
            nvc["includeChildStations"] = includeChildStations.ToString();
            return GetData(nvc);
        }

        /// <summary>
        /// 查询相关机构集。
        /// </summary>
        public ApiResponse<IList<Station>> QueryRelatedStations(long stationId, bool relatedHigher = true, bool relatedLower = true
            , bool includeSelf = true)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            nvc["relatedHigher"] = relatedHigher.ToString();
            nvc["relatedLower"] = relatedLower.ToString();
            nvc["includeSelf"] = includeSelf.ToString();
            // Parsed directly as a list, since GetData in this class returns a single station.
            return ParseHttpResponse<IList<Station>>(PatrolHttpClient.GetAsync(GetUri(nvc)));
        }

        /// <summary>
        /// 查询机构下的机构集。即机构及其所有下级机构(不包按所有上级机构)。
        /// </summary>
        public ApiResponse<IList<Station>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            var response = QueryStation(stationId, true);
            // Message and Status are copied whatever the outcome, so a failure keeps its reason
            // while Content stays unset.
            var result = new ApiResponse<IList<Station>>() { Message = response.Message, Status = response.Status };
            if (response.IsSuccessful)
            {
                // The single station is fetched with includeChildStations true, so its children
                // arrive inside it rather than as list items. On success the list has length 1.
                result.Content = new List<Station>(1) { response.Content };
            }
            return result;
        }

        public ApiResponse<IList<Station>> GetAgentStations(long agentId)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["agentId"] = agentId.ToString();
            // Parsed as a list through ParseHttpResponse, like QueryRelatedStations.
            return ParseHttpResponse<IList<Station>>(PatrolHttpClient.GetAsync(GetUri(nvc)));
        }

        #endregion
    }
}
