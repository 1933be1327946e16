/*
 * Flow writing a route's place count as two data bytes: route index, then count, each 0 to 255.
 */
namespace DravaRo
{
    public class SetPlaceCount : WriteFlow
    {
        public SetPlaceCount(int routeIndex, int count) : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.SET_PLACE_COUNT, new byte[] { (byte)routeIndex, (byte)count });
        }
    }
}
