using System;
using System.Diagnostics;

namespace PatrolWebApi
{
    public static class ApiConstant
    {
        /// <summary>
        /// 服务器地址, 由程序启动时取自配置 appSettings "ServerAddress".
        /// </summary>
        public static string SERVER_ADDRESS { get; set; }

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
