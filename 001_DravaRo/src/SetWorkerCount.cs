/*
 * Flow writing the worker count as one data byte, 0 to 255.
 */
namespace DravaRo
{
    public class SetWorkerCount : WriteFlow
    {
        public SetWorkerCount(int count) : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.SET_WORKER_COUNT, new byte[] { (byte)count });
        }
    }
}
