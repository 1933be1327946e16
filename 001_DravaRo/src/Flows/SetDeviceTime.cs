/*
 * Flow writing the given time as six bytes YY MM DD hh mm ss; milliseconds are dropped.
 */
using System;

namespace DravaRo.Flows
{
    public class SetDeviceTime : WriteFlow
    {
        public SetDeviceTime(DateTime time) : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.SET_DEVICE_TIME, ByteConverter.GetBytesOfSecond(time));
        }
    }
}
