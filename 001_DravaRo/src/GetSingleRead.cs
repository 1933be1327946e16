/*
 * Flow asking for the card now on the reader, with Card decoding the reply.
 */
using System;

namespace DravaRo
{
    /// <summary>
    /// 读取当前放在巡检机上的卡
    /// </summary>
    public class GetSingleRead : WriteFlow
    {
        public GetSingleRead() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.GET_SINGLE_READ);
        }

        public String Card
        {
            get
            {
                // Five data bytes give ten uppercase hex characters, the form GetCardBytes takes
                // back.
                return ByteConverter.ByteToHexString(this.Input.Data, "");
            }
        }
    }
}
