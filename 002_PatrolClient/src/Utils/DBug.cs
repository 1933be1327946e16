using log4net;
using System;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Writes caught exceptions to the client's log.
    /// </summary>
    public static class DBug
    {
        private static readonly ILog Logger = LoggerFactory.Create(nameof(DBug));

        public static void w(Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex);
            Logger.Error(ex.Message, ex);
        }
    }
}
