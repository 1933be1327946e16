/*
 * Converts a point in one step: WGS84_to_GCJ02 leaves points outside a fixed rectangle as they
 * are, else gets raw offsets from TransformLat and TransformLng relative to 105°E, 35°N, scales
 * them to degrees with A and EE, and adds them.
 */
using System;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Converts GPS (WGS-84) coordinates to the GCJ-02 system that maps of China use; points
    /// outside China are returned unchanged.
    /// </summary>
    public static class GPSConverter
    {
        private const double A = 6378245.0;
        private const double EE = 0.00669342162296594323;

        /// <summary>
        /// Immutable latitude and longitude pair returned by the conversion.
        /// </summary>
        public class Gps
        {
            private readonly double lat;
            private readonly double lng;

            public Gps(double lat, double lng)
            {
                this.lat = lat;
                this.lng = lng;
            }

            public double GetLat() => lat;

            public double GetLng() => lng;
        }

        public static Gps WGS84_to_GCJ02(double lat, double lng)
        {
            // The test is a plain rectangle, not a border: e.g. latitude 51.5, longitude -0.1
            // fails the longitude bound and is returned as given.
            if (lng < 72.004 || lng > 137.8347 || lat < 0.8293 || lat > 55.8271)
            {
                return new Gps(lat, lng);
            }
            // x and y are degrees east of 105 and north of 35; at exactly 35, 105 both are 0,
            // giving raw offsets -100 for latitude and 300 for longitude.
            double dLat = TransformLat(lng - 105.0, lat - 35.0);
            double dLng = TransformLng(lng - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * Math.PI;
            double magic = Math.Sin(radLat);
            magic = 1 - EE * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            // magic times sqrtMagic is magic to the power 1.5; the longitude divisor also shrinks
            // with cos(lat), so one raw unit moves more degrees of longitude further north.
            dLat = (dLat * 180.0) / ((A * (1 - EE)) / (magic * sqrtMagic) * Math.PI);
            dLng = (dLng * 180.0) / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new Gps(lat + dLat, lng + dLng);
        }

        private static double TransformLat(double x, double y)
        {
            // Abs keeps the square root defined west of 105°E, where x is negative.
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLng(double x, double y)
        {
            // Abs keeps the square root defined west of 105°E, where x is negative.
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }
}
