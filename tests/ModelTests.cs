using PatrolModel.Setting;
using Xunit;

namespace PatrolTests
{
    public class ModelTests
    {
        [Fact]
        public void Smoke() { Assert.NotNull(new ScheduleMonthly()); }
    }
}
