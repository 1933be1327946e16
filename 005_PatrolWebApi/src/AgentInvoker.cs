/*
 * Wraps calls to the api/v1/Agents endpoint for agent accounts. Each method fills a new, empty
 * query collection with its parameters and hands it to the base invoker, which sends the request
 * and turns the reply into an ApiResponse.
 */
using System.Web;
using PatrolModel.Account;
using PatrolModel.Extension;
using System.Collections.Generic;

namespace PatrolWebApi
{
    public class AgentInvoker : ApiBaseInvoker<Agent>
    {
        public override string API_URI
        {
            get { return @"api/v1/Agents"; }
        }


        #region login
        /// <summary>
        /// 登录.apas_user>JSON2<--api/08_登录.md
        /// </summary>
        public ApiResponse<Agent> Login(string code, string account, string password)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["code"] = code;
            nvc["account"] = account;
            // The plain password is not put in the query. Only its salted MD5 from ParseToMD5 is
            // sent, as passwordMD5.
            nvc["passwordMD5"] = MD5Extension.ParseToMD5(password, "{PASSWORD-SALT-PLACEHOLDER}");
            return GetData(nvc);
        }
        #endregion

        #region Query

        #region codes
        public ApiResponse<IList<Agent>> GetAgents(long adminId)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["adminId"] = adminId.ToString();
            // Parses the reply as a list of agents, whereas Login uses GetData for a single agent.
            return ParseHttpResponse<IList<Agent>>(PatrolHttpClient.GetAsync(GetUri(nvc)));
        }

        #endregion

        #endregion
    }
}
