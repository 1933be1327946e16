/*
 * Turns received bytes into a response object; Init picks the wake-up reply or a full frame and
 * fills the protected properties so callers only read them.
 */
using System;

namespace DravaRo
{
    /// <summary>
    /// 巡检机的应答: 与 DeviceOutput 相同的帧 EB | 命令 | 长度 | 数据 | 校验和, 唤醒应答为单字节 AA
    /// </summary>
    public class DeviceInput
    {
        public const byte HEAD = 0xEB;
        public const byte WAKE = 0xAA;
        public RCommand Command { get; protected set; }
        public byte DataLength { get; protected set; }
        public byte[] Data { get; protected set; } = new byte[0];
        public byte Parity { get; protected set; }
        public byte[] Source { get; protected set; }
        public DeviceInput() { }

        /// <summary>
        /// 解析已读到的全部字节; 帧未收完整或不正确时返回 null
        /// </summary>
        public static DeviceInput Init(byte[] source)
        {
            if (source == null || source.Length == 0)
            {
                return null;
            }
            // Only the first byte is checked: any buffer starting with AA counts as a wake-up,
            // whatever follows.
            if (source[0] == WAKE)
            {
                return new WakeUp.WakeUpInput();
            }
            // A length byte n needs n + 4 bytes (head, command, length, n data, checksum); e.g. n
            // = 6 needs 10, so a 9-byte buffer gives null.
            if (source[0] != HEAD || source.Length < 3 || source.Length < source[2] + 4)
            {
                return null;
            }
            DeviceInput input = new DeviceInput();
            input.Command = (RCommand)source[1];
            input.DataLength = source[2];
            input.Data = new byte[input.DataLength];
            Array.Copy(source, 3, input.Data, 0, input.DataLength);
            input.Parity = source[input.DataLength + 3];
            // The checksum is the byte sum of head, command, length and data, wrapping at 256;
            // e.g. EB 01 00 sums to EC.
            byte sum = 0;
            for (int i = 0; i < input.DataLength + 3; i++)
            {
                sum += source[i];
            }
            if (sum != input.Parity)
            {
                return null;
            }
            // Bytes after the frame are left out of Source, so trailing input does not show up
            // there.
            input.Source = new byte[input.DataLength + 4];
            Array.Copy(source, input.Source, input.Source.Length);
            return input;
        }
    }
}
