/*
 * Checks the sensor model's logging against a simulated sensor. It covers range data logged to CSV
 * while ranging, a multi-zone log read back through the plot's CSV reader, how DataLog turns an
 * object's fields into columns, and the I2C call trace. Each sensor test connects, starts ranging
 * or multi-zone, turns logging on, reads a set number of frames, then turns logging off before it
 * inspects the files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvDisplay;
using Utilities;
using Xunit;
using static API.VL53L1_SERIAL_COMMS_DLL;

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

            string log = Directory.GetFiles(Path.Combine(folder, "DataLog"), "RangeData_*.csv").Single();
            using (File.Open(log, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }   // logging off closes the file
            var lines = File.ReadAllLines(log);
            // The column is found by its heading name, so the check does not depend on where
            // trueRange_cm sits in the row.
            int column = Array.IndexOf(lines[0].Split(','), "trueRange_cm");
            // One heading line plus one row per frame read: 1 + 3 = 4.
            Assert.Equal(1 + 3, lines.Length);
            // A 480 mm target reads as 48 cm, allowed 0.2 cm either way.
            Assert.All(lines.Skip(1), row =>
                Assert.InRange(float.Parse(row.Split(',')[column], CultureInfo.InvariantCulture), 47.8f, 48.2f));
        }

        [Fact]
        public void AMultiZoneLogOpensInTheLogPlotWithARowPerFrameAndAColumnPerZoneField()
        {
            Connect();
            string folder = Path.Combine(TempDir, "logs");
            TargetMm = 600;
            var data = StartMultiZone(RoiMode.Roi3x3);

            Sensor.logData(true, folder);
            Read(data, 9);   // one ROI per frame, a row per frame
            Sensor.logData(false);

            // As the data-log tab's plot reads it.
            var csv = new CsvFile(Directory.GetFiles(Path.Combine(folder, "DataLog"), "RangeData_*.csv").Single());
            csv.loadFile();
            // With 9 zones this is 5 + 9 × 12 = 113 labels.
            Assert.Equal(5 + 9 * (4 + 8), csv.getLabels().Count);   // frame fields, then per zone its ROI and 8 fields
            Assert.All(Enumerable.Range(0, 9), roi =>
            {
                var ranges = csv.getData("obj1TrueRange_cm_" + roi).Values;
                Assert.Equal(9, ranges.Count);
                // The 600 mm target should read as 60 cm in the last frame of every zone.
                Assert.InRange((float)ranges.Last().Value, 59.8f, 60.2f);
            });
        }

        public class ExampleRow { public class Part { public int x; } public string name = "left"; public int[] counts = { 1, 2 }; public decimal gain = 1.5m; public Part part; public int last = 7; }

        [Fact]
        public void EachFieldOfALoggedRowKeepsItsOwnNamedColumn()
        {
            var log = new DataLog();
            log.open(TempDir, "example.csv");
            log.addHeading(new ExampleRow());   // a string, an array before another field, a decimal, a null part
            log.addData(new ExampleRow());
            log.close();

            // The array becomes counts0 and counts1, and the null part keeps an empty heading and
            // cell, so last still lands in the sixth column.
            Assert.Equal(new[] { "name,counts0,counts1,gain,,last", "left,1,2,1.5,,7" }, File.ReadAllLines(Path.Combine(TempDir, "example.csv")));
        }

        [Fact]
        public void TheI2cLogTracesTheSensorCallsWhileEnabled()
        {
            Connect();
            var data = StartRanging();

            Sensor.logI2cData(true);   // the data-log tab's I2C box
            Read(data, 3);
            Sensor.logI2cData(false);
            string trace = Directory.GetFiles(Utility.appDataDir(SensorId.DeviceName) + @"\I2C", "I2c_Log_*.txt").Single();
            var lines = File.ReadAllLines(trace);
            // Frames read after tracing is off must add nothing, which the line count comparison
            // below checks.
            Read(data, 3);

            Assert.Contains("VL53L1_readMeasurement", lines);
            Assert.Equal(lines.Length, File.ReadAllLines(trace).Length);
        }
    }
}
