using log4net;
using log4net.Config;
using System;
using System.IO;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Hands out log4net loggers; the first use configures log4net from log4net.config beside the
    /// program (rolling files under Logs\).
    /// </summary>
    public static class LoggerFactory
    {
        static LoggerFactory()
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        }

        public static ILog Create(string name)
        {
            return LogManager.GetLogger(typeof(LoggerFactory).Assembly, name);
        }
    }
}
