/*
 * Flow writing the route count as one data byte, 0 to 255.
 */
namespace DravaRo
{
    public class SetRouteCount : WriteFlow
    {
        public SetRouteCount(int count) : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.SET_ROUTE_COUNT, new byte[] { (byte)count });
        }
    }
}
