/*
 * Three language choices numbered 0 to 2; default(DeviceLanguage) is ZH_CN.
 */
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace DravaRo
{
    public enum DeviceLanguage
    {
        ZH_CN = 0,
        ZH_HK = 1,
        EN_US = 2
    }
}
