/*
 * Flow whose output is the data-less command clearing worker information.
 */
namespace DravaRo
{
    public class ClearWorkerInfo : WriteFlow
    {
        public ClearWorkerInfo() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.CLEAR_WORKER_INFO);
        }
    }
}
