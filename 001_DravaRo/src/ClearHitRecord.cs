/*
 * Flow whose output is the data-less command clearing hit records.
 */
namespace DravaRo
{
    public class ClearHitRecord : WriteFlow
    {
        public ClearHitRecord() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.CLEAR_HIT_RECORD);
        }
    }
}
