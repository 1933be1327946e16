/*
 * Flow requesting the reader's ID, with DeviceID decoding the reply.
 */
using System;

namespace DravaRo
{
    public class GetDeviceID : WriteFlow
    {
        public GetDeviceID() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.GET_DEVICE_ID);
        }

        public String DeviceID
        {
            get
            {
                // The ID is the reply's data as uppercase hex without separators, e.g. 12 AB gives
                // "12AB".
                return ByteConverter.ByteToHexString(this.Input.Data, "");
            }
        }
    }
}
