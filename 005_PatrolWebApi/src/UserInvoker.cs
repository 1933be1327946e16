/*
 * Client for api/v1/Users covering login, per-station user lists and password changes. Login and
 * the queries hand a query collection to GetData or GetDatas. ChangePassword calls
 * ParseHttpResponse itself and reports the result through a bool and an out message.
 * QueryPatrollers and QueryDatasByStationId are narrower entry points that call Query with fixed
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using PatrolModel.Account;
using PatrolModel.Extension;

namespace PatrolWebApi
{
    public class UserInvoker : ApiBaseInvoker<User>, IQueryStationInfo<User>
    {
        public override string API_URI
        {
            get { return @"api/v1/Users"; }
        }

        #region login
        /// <summary>
        /// 登录.apas_user>JSON2<--api/08_登录.md
        /// </summary>
        /// <param name="version">当前版本号. 小版本号为100及以上，需外加'.'，例如'2.2.300.1705'</param>
        public ApiResponse<User> Login(string code, string username, string password, string version)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["code"] = code;
            nvc["account"] = username;
            // Only the salted MD5 of the password is sent, as passwordMD5; code and username are
            // sent as given.
            nvc["passwordMD5"] = MD5Extension.ParseToMD5(password, "{PASSWORD-SALT-PLACEHOLDER}");
            // The platform is fixed to windows and is sent alongside the caller's version string.
            nvc["platform"] = "windows";
            nvc["version"] = version;
            return GetData(nvc);
        }
        #endregion

        #region Query

        #region codes
        /// <summary>
        /// 查询机构的用户列表
        /// </summary>
        /// <param name="includeChildStations">这个要求是根据stationId.0x01-需要得到所有下级结构，1x0－只要查到curStationId的．</param>
        public ApiResponse<IList<User>> Query(long stationId,
            bool querySystemManager = true, bool queryManager = true,
            bool queryOperator = true, bool attachStation = true, bool includeChildStations = true)
        {
            // The UTF-8 encoding is used when the collection encodes its values into the URL, for
            // example non-ASCII text.
            var nvc = HttpUtility.ParseQueryString(
        string.Empty, Encoding.GetEncoding("utf-8"));
            nvc["stationId"] = stationId.ToString();
            nvc["querySystemManager"] = querySystemManager.ToString();
            nvc["queryManager"] = queryManager.ToString();
            nvc["queryOperator"] = queryOperator.ToString();
            nvc["attachStation"] = attachStation.ToString();
            nvc["includeChildStations"] = includeChildStations.ToString();

            return GetDatas(nvc);
        }

        public ApiResponse<IList<User>> QueryPatrollers(long stationId, bool attachStation = true)
        {
            // The positional false, false, true turn off system managers and managers and keep
            // operators; includeChildStations keeps its default of true.
            return this.Query(stationId, false, false, true, attachStation: attachStation);
        }
        #endregion

        #endregion

        #region 修改密码
        /// <summary>
        /// 修改密码
        /// </summary>
        public bool ChangePassword(long userId, string currentPassword, string newPassword, out string error)
        {
            var nvc = HttpUtility.ParseQueryString(
        string.Empty, Encoding.GetEncoding("utf-8"));
            nvc["userId"] = userId.ToString();
            // Both passwords are sent as given, with no MD5 step like the one in Login.
            nvc["currentPassword"] = currentPassword;
            nvc["newPassword"] = newPassword;
            ApiResponse<object> response = ParseHttpResponse<object>(
            PatrolHttpClient.GetAsync(GetUri(nvc)));
            // error is null on success and carries response.Message on failure, so check the
            // return value first.
            if (response.IsSuccessful)
            {
                error = null;
                return true;
            }
            error = response.Message;
            return false;
        }
        #endregion

        #region IQueryStationInfo 成员

        public ApiResponse<IList<User>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            // The date range is ignored; all role flags and child stations use their default of
            // true.
            return this.Query(stationId);
        }

        #endregion
    }
}
