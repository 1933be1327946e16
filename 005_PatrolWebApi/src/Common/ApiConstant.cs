using System;
using System.Configuration;
using System.Diagnostics;

namespace PatrolWebApi
{
    public static class ApiConstant
    {
        /// <summary>
        /// 服务器地址, 默认取自程序配置 appSettings "ServerAddress".
        /// </summary>
        public static string SERVER_ADDRESS { get; set; } = ConfigurationManager.AppSettings["ServerAddress"];

        /// <summary>
        /// 登录后的票据, 每次请求以请求头 AuthorizationTicket 发送.
        /// </summary>
        public static string AuthorizationTicket { get; set; }
    }

    public static class ApiDBug
    {
        public static void w(Exception e)
        {
            Trace.WriteLine(e);
        }
    }
}
