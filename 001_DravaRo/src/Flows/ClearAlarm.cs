/*
 * Flow whose output is the data-less command clearing alarms.
 */
namespace DravaRo.Flows
{
    public class ClearAlarm : WriteFlow
    {
        public ClearAlarm() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.CLEAR_ALARM);
        }
    }
}
