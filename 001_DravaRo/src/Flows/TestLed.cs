/*
 * Flow whose output is the data-less LED test command.
 */
namespace DravaRo.Flows
{
    public class TestLed : WriteFlow
    {
        public TestLed() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.TEST_LED);
        }
    }
}
