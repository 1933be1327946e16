/*
 * Converts between the reader's byte layouts and .NET values: times, card numbers as hex text, and
 * fixed-width names whose encoding follows SerialPortManager's DeviceLanguage at the time of each
 * call.
 */
using System;
using System.Linq;
using System.Text;

namespace DravaRo
{
    /// <summary>
    /// 帧内数据的字节格式:
    /// 时间 6 字节 YY MM DD hh mm ss (二进制, 年 = 2000 + YY); 一天内的时刻取其后 3 字节 hh mm ss;
    /// 卡号 10 位十六进制 = 5 字节, 按书写顺序; 地点名 32 字节, 人员名 16 字节,
    /// 按巡检机语言编码 (简体 GB2312, 繁体 Big5, 英文 ASCII), 右补 0x00, 超长时按整字截断。
    /// </summary>
    public static class ByteConverter
    {
        public const int PLACE_NAME_LENGTH = 32;
        public const int WORKER_NAME_LENGTH = 16;

        public static String ByteToHexString(byte[] bs, String sep)
        {
            if (bs == null)
            {
                return "";
            }
            // Each byte becomes two uppercase hex digits, e.g. {0x0A, 0xFF} with an empty
            // separator gives "0AFF".
            return String.Join(sep, bs.Select(b => b.ToString("X2")));
        }

        public static DateTime GetTimeOfSecond(byte[] data)
        {
            // Needs at least six bytes; out-of-range fields such as month 13 make the DateTime
            // constructor throw.
            return new DateTime(2000 + data[0], data[1], data[2], data[3], data[4], data[5]);
        }

        public static byte[] GetBytesOfSecond(DateTime time)
        {
            // The year is kept as its offset from 2000 in one byte, so only years 2000 to 2255
            // fit.
            return new byte[] { (byte)(time.Year - 2000), (byte)time.Month, (byte)time.Day, (byte)time.Hour, (byte)time.Minute, (byte)time.Second };
        }

        public static byte[] GetBytesOfTime(TimeSpan time)
        {
            // Takes only the hour, minute and second components, so whole days in the span are
            // dropped.
            return new byte[] { (byte)time.Hours, (byte)time.Minutes, (byte)time.Seconds };
        }

        public static byte[] GetCardBytes(String card)
        {
            if (card == null || card.Length != 10)
            {
                throw new ArgumentException("卡号必须为10位十六进制数: " + card);
            }
            // Byte i comes from characters 2i and 2i+1, e.g. "0A1B2C3D4E" gives 0A 1B 2C 3D 4E;
            // non-hex characters make Convert.ToByte throw.
            return Enumerable.Range(0, 5).Select(i => Convert.ToByte(card.Substring(i * 2, 2), 16)).ToArray();
        }

        public static byte[] GetPlaceBytes(String name)
        {
            return GetFixedBytes(name, PLACE_NAME_LENGTH);
        }

        public static byte[] GetNameBytes(String name)
        {
            return GetFixedBytes(name, WORKER_NAME_LENGTH);
        }

        private static byte[] GetFixedBytes(String text, int length)
        {
            Encoding encoding = GetEncoding(SerialPortManager.Instance.DeviceLanguage);
            byte[] result = new byte[length];
            int used = 0;
            // Null gives all zero bytes; each character is encoded alone so a two-byte character
            // is never split, e.g. 17 two-byte characters into 32 bytes keep the first 16.
            foreach (char c in text ?? "")
            {
                byte[] bs = encoding.GetBytes(c.ToString());
                if (used + bs.Length > length)
                {
                    break;
                }
                bs.CopyTo(result, used);
                used += bs.Length;
            }
            return result;
        }

        private static Encoding GetEncoding(DeviceLanguage language)
        {
            switch (language)
            {
                case DeviceLanguage.ZH_HK:
                    return Encoding.GetEncoding(950);
                case DeviceLanguage.EN_US:
                    return Encoding.ASCII;
                default:
                    // Any language other than ZH_HK and EN_US falls back to code page 936.
                    return Encoding.GetEncoding(936);
            }
        }
    }
}
