using DravaRo;
using System.Threading.Tasks;

namespace PatrolClient.Utils
{
    /// <summary>
    /// The client's calls that read all records from the reader.
    /// </summary>
    public static class AppSerialPortUtil
    {
        public static Task<BundleFlow> GetAllCardRecords()
        {
            return SerialPortUtil.GetAllCardRecords();
        }

        public static Task<BundleFlow> GetAllHitRecords()
        {
            return SerialPortUtil.GetAllHitRecords();
        }
    }
}
