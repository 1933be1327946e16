/*
 * Builds one outgoing command frame: a fixed head byte, the command, a one-byte payload length,
 * the payload and a checksum byte. The constructor fills the fields and computes the checksum
 * once, and Source lays them out in that order for the serial writer.
 */
using System;

namespace DravaRo
{
    public class DeviceOutput
    {
        public const byte HEAD = 0xEB;
        public WCommand Command { get; set; }
        public byte DataLength { get; set; }
        public byte[] Data { get; set; }
        public byte Parity { get; set; }
        public DeviceOutput() { }
        public DeviceOutput(WCommand command, byte[] data = null)
        {
            Command = command;
            Data = data;
            // Null data gives a length of 0; the cast keeps only the low 8 bits of the array
            // length.
            DataLength = (byte)(this.Data == null ? 0 : this.Data.Length);
            CalParity();
        }

        /// <summary>
        /// Adds the head, command, length and every payload byte into Parity with byte wraparound,
        /// that is, the sum modulo 256. Because it adds to the current value, it relies on Parity
        /// starting at 0.
        /// </summary>
        protected void CalParity()
        {
            Parity += HEAD;
            Parity += (byte)Command;
            Parity += DataLength;
            if (Data != null)
            {
                foreach (byte b in Data)
                {
                    Parity += b;
                }
            }
        }

        public virtual Byte[] Source
        {
            get
            {
                // The frame size is DataLength + 4, so two payload bytes give a 6-byte frame with
                // the checksum at index 5.
                Byte[] bs = new byte[DataLength + 4];
                bs[0] = HEAD;
                bs[1] = (Byte)Command;
                bs[2] = DataLength;
                for (int i = 0; i < DataLength; i++)
                {
                    bs[i + 3] = Data[i];
                }
                bs[DataLength + 3] = Parity;
                return bs;
            }
        }
    }
}
