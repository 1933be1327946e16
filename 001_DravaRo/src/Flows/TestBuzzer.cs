/*
 * Flow whose output is the data-less buzzer test command.
 */
namespace DravaRo.Flows
{
    public class TestBuzzer : WriteFlow
    {
        public TestBuzzer() : base(2000, 2)
        {
            this.Output = new DeviceOutput(WCommand.TEST_BUZZER);
        }
    }
}
