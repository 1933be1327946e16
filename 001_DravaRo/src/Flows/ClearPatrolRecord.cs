/*
 * Flow for the data-less clear-patrol-record command; its first base argument is 5000, not 2000.
 */
namespace DravaRo.Flows
{
    public class ClearPatrolRecord : WriteFlow
    {
        public ClearPatrolRecord() : base(5000, 2)
        {
            this.Output = new DeviceOutput(WCommand.CLEAR_PATROL_RECORD);
        }
    }
}
