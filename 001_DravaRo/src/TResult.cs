/*
 * Operation outcomes; SUCCESS is 1, so default(TResult) is WAKE_UP_FAILED, not success.
 */
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace DravaRo
{
    public enum TResult
    {
        WAKE_UP_FAILED = 0,
        SUCCESS = 1,
        PORT_INIT_ERROR = 2,
        NO_DEVICE = 3,
        MULTI_DEVICE = 4,
        NO_DEVICE_OR_OCCUPY = 5,
        WRONG = 6,
        TIMEOUT = 7
    }
}
