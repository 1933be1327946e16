/*
 * Plain record pairing a device string with a time.
 */
using System;

namespace DravaRo
{
    public class DeviceHitRecord
    {
        public String Device { get; set; }
        public DateTime Time { get; set; }
    }
}
