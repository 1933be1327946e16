/*
 * Plain record pairing a device string, a card string and a time.
 */
using System;

namespace DravaRo
{
    public class DeviceCardRecord
    {
        public String Device { get; set; }
        public String Card { get; set; }
        public DateTime Time { get; set; }
    }
}
