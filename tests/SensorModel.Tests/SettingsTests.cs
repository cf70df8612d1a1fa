using SensorModel;
using Xunit;

namespace SensorModel.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Smoke()
        {
            Assert.NotNull(new SystemData());
        }
    }
}
