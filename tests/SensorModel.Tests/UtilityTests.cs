/*
 * Tests the DataFilter sliding window (statistics, resizing, clearing) and checks that DataLog
 * writes a VL53L1X range heading and rows to one CSV file in a temporary folder.
 */
using System;
using System.IO;
using API;
using Utilities;
using Xunit;

namespace SensorModel.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void DataFilterKeepsASlidingWindowAndComputesItsStatistics()
        {
            var filter = new DataFilter(4);
            foreach (float v in new[] { 10f, 9f, 2f, float.NaN, 4f, 7f })
                filter.add(v);

            Assert.Equal(new[] { 9f, 2f, 4f, 7f }, filter.data());    // NaN ignored, oldest dropped
            // (2 + 4 + 7) / 3 = 4.3333, compared to four decimal places.
            Assert.Equal(13f / 3, filter.mean(3), 4);                  // newest three
            // After mean(3) the peak is 7, the largest of the newest three, but after mean() at
            // the next lines it is 9, so these asserts rely on their order.
            Assert.Equal(7f, filter.peak());
            Assert.Equal(2f, filter.min());
            // (9 + 2 + 4 + 7) / 4 = 22 / 4.
            Assert.Equal(5.5f, filter.mean());
            Assert.Equal(9f, filter.peak());
            Assert.Equal(7f, filter.median());                         // upper middle of 2,4,7,9
            Assert.Equal(4f, filter.median(3));                        // middle of 2,4,7
            // Squared deviations from 5.5 are 12.25, 12.25, 2.25 and 2.25, summing to 29; 29 / 3 =
            // 9.667, whose root is 3.109.
            Assert.Equal(3.109, filter.stdDev(), 3);                   // sample deviation (n - 1)
        }

        [Fact]
        public void DataFilterGrowsOnResizeAndEmptiesOnClear()
        {
            var filter = new DataFilter(2);
            filter.add(1);
            filter.add(2);
            // Growing from 2 to 3 keeps both values, so the next add fills the window instead of
            // dropping 1.
            filter.resize(3);
            filter.add(3);
            Assert.Equal(new[] { 1f, 2f, 3f }, filter.data());
            filter.add(4);
            Assert.Equal(new[] { 2f, 3f, 4f }, filter.data());

            filter.clear();
            Assert.Equal(0, filter.count());
            // An empty filter gives a mean of 0 but a peak of NaN.
            Assert.Equal(0f, filter.mean());
            Assert.True(float.IsNaN(filter.peak()));
            filter.add(5);
            Assert.Equal(5f, filter.peak());
        }

        [Fact]
        public void DataLogWritesHeadingAndRowsToACsvFile()
        {
            // A unique folder keeps runs apart; the finally block removes it even when an assert
            // fails.
            string dir = Path.Combine(Path.GetTempPath(), "SensorModelTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var roi = new VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI { left = 0, top = 15, right = 15, bottom = 0 };
                // As RangeSensor1_0.logData/performDataLogging do for the VL53L1X part.
                var log = new DataLog(dir + "/logs", "RangeData");
                log.open();
                log.addHeading(new VL53L1XRangeLogData(), true, true);
                log.addData(new VL53L1XRangeLogData(1, 0, 12.5f, 0.25f, 1.5f, 0.125f, 42f, 0, 33f, roi, 30f), true, true);
                log.addData(new VL53L1XRangeLogData(2, 1, 13f, 0.5f, 1.25f, 0.25f, 40f, 4, 33f, roi, 29.5f), true, true);
                log.close();
                Assert.False(log.isOpen());

                // The search is recursive, so only the file count and the "RangeData_" prefix are
                // pinned, not the folder layout under logs.
                string[] files = Directory.GetFiles(dir, "*.csv", SearchOption.AllDirectories);
                Assert.Single(files);
                Assert.Contains("RangeData_", Path.GetFileName(files[0]));
                // The ROI fills four columns, and floats print in short form, such as 29.5 and
                // 12.5.
                Assert.Equal(new[]
                {
                    "count,dataLogCount,trueRange_cm,trueRangeStdDev,signalRate_Mcps,ambientRate_Mcps,effectiveRtnSpads,status,timingBudget_ms,roi_left,roi_top,roi_right,roi_bottom,rangeFreq_Hz",
                    "1,0,12.5,0.25,1.5,0.125,42,0,33,0,15,15,0,30",
                    "2,1,13,0.5,1.25,0.25,40,4,33,0,15,15,0,29.5",
                }, File.ReadAllLines(files[0]));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
