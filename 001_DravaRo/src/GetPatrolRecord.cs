/*
 * Requests one patrol record by index and reads its patrol time and card number from the reply
 * payload.
 */
using System;

namespace DravaRo
{
    public class GetPatrolRecord : WriteFlow
    {
        public GetPatrolRecord(int i):base(2000, 2) {
            // The index is written big-endian in the width that GetPatrolCount found, followed by
            // 0x08. With a width of 2, index 300 gives 01 2C 08.
            if (SerialPortManager.DeviceRecordCountByteLength == 2)
            {
                this.Output = new DeviceOutput(WCommand.GET_PATROL_RECORD, new byte[] { (byte)(i / 256), (byte)(i % 256), 0x08 });
            } else
            {
                this.Output = new DeviceOutput(WCommand.GET_PATROL_RECORD, new byte[] { (byte)(i / 256/256/256),(byte)(i / 256/256), (byte)(i / 256), (byte)(i %256), 0x08 });
            }
            // These values replace the base 2000 ms and 2 tries, giving a shorter reply window but
            // more attempts.
            WaitTime = 500;
            TryCount = 6;
        }

        public DateTime PatrolTime{
            get {
                return ByteConverter.GetTimeOfSecond(this.Input.Data);
            }
        }
        public String Card
        {
            get
            {
                Byte[] bs = this.Input.Data;
                // The card is payload bytes 6 through 10 as hex with no separator, so the reply
                // needs at least 11 data bytes.
                return ByteConverter.ByteToHexString(new Byte[] { bs[6], bs[7], bs[8], bs[9], bs[10] }, "");
            }
        }
    }
}
