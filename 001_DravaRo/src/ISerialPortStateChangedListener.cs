/*
 * Callback contract that receives a flag whenever the port's writing state changes.
 */
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace DravaRo
{
    public interface ISerialPortStateChangedListener
    {
        void onPortWrittingStateChanged(bool isWrite);
    }
}
