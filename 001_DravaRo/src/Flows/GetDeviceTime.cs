/*
 * Flow requesting the reader's clock, with DeviceTime decoding the reply.
 */
using System;

namespace DravaRo.Flows
{
    public class GetDeviceTime : WriteFlow
    {
        public GetDeviceTime() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.GET_DEVICE_TIME);
        }

        public DateTime DeviceTime
        {
            get
            {
                // Reads the reply's data as YY MM DD hh mm ss, so Input must hold the reply.
                return ByteConverter.GetTimeOfSecond(this.Input.Data);
            }
        }
    }
}
