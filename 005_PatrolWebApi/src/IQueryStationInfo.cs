using System;
using System.Collections.Generic;
using PatrolModel.Setting;
using PatrolModel.Extension;
using PatrolModel.Account;

namespace PatrolWebApi
{
    /// <summary>
    /// 查询机构下的数据集.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IQueryStationInfo<T> where T : class
    {
        /// <summary>
        /// 查询机构下的数据集。
        /// <para>注：目前是返回该机构与所有下属机构的线路信息，暂不考虑其它情况。</para>
        /// </summary>
        /// <param name="stationId">当前机构</param>
        /// <param name="begin">起时时间</param>
        /// <param name="end">结束时间</param>
        /// <returns>机构下每个用户集。</returns>
        ApiResponse<IList<T>> QueryDatasByStationId(long stationId, DateTime? begin = default(DateTime?), DateTime? end = default(DateTime?));
    }
}
