/*
 * Flow whose output is the data-less command clearing place information.
 */
namespace DravaRo
{
    public class ClearPlaceInfo : WriteFlow
    {
        public ClearPlaceInfo() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.CLEAR_PLACE_INFO);
        }
    }
}
