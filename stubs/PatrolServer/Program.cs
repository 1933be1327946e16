/*
 * Stand-in for the patrol server: PatrolServer.exe <port> <datafile>
 */
using System;
using System.Threading;

namespace PatrolServer
{
    class Program
    {
        static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            var dataFile = args.Length > 1 ? args[1] : "patrol-data.json";
            new Server().Start(port, dataFile);
            Console.WriteLine($"巡检服务器替身已启动: http://127.0.0.1:{port}/  数据文件: {dataFile}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
