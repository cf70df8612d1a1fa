using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace SensorModel.Tests
{
    public class LoggingTests : SimulatedSensorTest
    {
        [Fact]
        public void LoggingWhileRangingWritesTheMeasuredRows()
        {
            Connect();   // Proximity, the default mode
            string folder = Path.Combine(TempDir, "logs");
            TargetMm = 480;
            var data = StartRanging();

            Sensor.logData(true, folder);
            Read(data, 3);
            Sensor.logData(false);

            var lines = File.ReadAllLines(Directory.GetFiles(Path.Combine(folder, "DataLog"), "RangeData_*.csv").Single());
            int column = Array.IndexOf(lines[0].Split(','), "trueRange_cm");
            Assert.Equal(1 + 3, lines.Length);
            Assert.All(lines.Skip(1), row =>
                Assert.InRange(float.Parse(row.Split(',')[column], CultureInfo.InvariantCulture), 47.8f, 48.2f));
        }
    }
}
