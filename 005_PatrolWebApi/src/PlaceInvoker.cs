/*
 * Client for the api/v1/Places endpoint: looks up places by route or by station, uploads them in
 * batches and swaps the order of two places. The query methods fill a query collection and go
 * through GetDatas, while BatchPost and SwapTwoPlaceOrder parse the reply themselves with
 * ParseHttpResponse. QueryDatasByStationId meets IQueryStationInfo by ignoring the date range.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using PatrolModel.Extension;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    /// <summary>
    /// 岗位查询封装类
    /// </summary>
    public class PlaceInvoker : ApiBaseInvoker<Place>, IQueryStationInfo<Place>
    {
        public override string API_URI
        {
            get
            {
                return @"api/v1/Places";
            }
        }

        #region IQuery<Place> 成员

        public ApiResponse<IList<Place>> Query(int routeId)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["routeId"] = routeId.ToString();
            return GetDatas(nvc);

        }

        public ApiResponse<IList<Place>> QueryByStationId(long stationId, bool relatedHigher = true, bool relatedLower = true)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            nvc["relatedHigher"] = relatedHigher.ToString();
            nvc["relatedLower"] = relatedLower.ToString();
            // bool.ToString sends True or False with a capital letter, unlike
            // RelatedDataExtension, which lowercases them.
            return GetDatas(nvc);
        }

        /// <summary>
        /// 查询机构下的岗位集。
        /// <para>注：目前是返回该机构与所有下属机构的岗位信息，暂不考虑其它情况。</para>
        /// </summary>
        public ApiResponse<IList<Place>> QueryDatasByStationId(long stationId, DateTime? begin = default(DateTime?), DateTime? end = default(DateTime?))
        {
            // begin and end are not sent, and both related flags keep their default of true.
            return this.QueryByStationId(stationId);
        }

        #endregion

        #region IPost<Place> 成员
        /// <summary>
        /// 批量POST数据.
        /// </summary>
        public ApiResponse<IList<PatrolModel.Extension.BatchPostResponse>> BatchPost(IList<Place> places, long? routeId)
        {
            // The URL is built by hand instead of through GetUri. A routeId of 7 gives
            // api/v1/Places/batch?routeId=7, and a null routeId gives api/v1/Places/batch with no
            // query.
            return ParseHttpResponse<IList<BatchPostResponse>>(PatrolHttpClient.PostAsJsonAsync<IList<Place>>(API_URI + "/batch" + (routeId.HasValue ? "?routeId=" + routeId : ""), places));
        }

        #endregion

        #region IDelete 成员

        public bool SwapTwoPlaceOrder(long place1ID, long place2ID, out string error)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["id1"] = place1ID.ToString();
            nvc["id2"] = place2ID.ToString();
            ApiResponse<object> response = ParseHttpResponse<object>(
            PatrolHttpClient.GetAsync(GetUri(nvc)));
            // Turns the response into a bool plus a message. error is null on success and holds
            // response.Message otherwise, so callers must check the return value before reading
            // it.
            if (response.IsSuccessful)
            {
                error = null;
                return true;
            }
            error = response.Message;
            return false;
        }

        #endregion


    }
}
