/*
 * Writes a two-row range log with the model's DataLog and reads it back with CsvFile, as the log
 * plot does. It then checks that CsvProcessor refuses to average a column holding both numbers and
 * text. All files live in a uniquely named temp folder, which is removed even when an assertion
 * fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using API;
using CsvDisplay;
using Utilities;
using Xunit;

namespace SensorModel.Tests
{
    public class CsvDisplayTests
    {
        [Fact]
        public void ALogWrittenByTheModelOpensInTheLogPlotAndAMixedColumnIsRefused()
        {
            string dir = Path.Combine(Path.GetTempPath(), "CsvDisplayTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The two rows differ in trueRange_cm and status, the columns checked below, so
                // each value read can be matched to its row.
                var roi = new VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI { left = 0, top = 15, right = 15, bottom = 0 };
                var log = new DataLog(dir, "RangeData");
                log.open();
                log.addHeading(new VL53L1XRangeLogData(), true, true);
                log.addData(new VL53L1XRangeLogData(1, 0, 12.5f, 0.25f, 1.5f, 0.125f, 42f, 0, 33f, roi, 30f), true, true);
                log.addData(new VL53L1XRangeLogData(2, 1, 13f, 0.5f, 1.25f, 0.25f, 40f, 4, 33f, roi, 29.5f), true, true);
                log.close();
                // The search is recursive and uses Single, so this fails unless exactly one csv
                // file was written anywhere under the folder.
                string file = Directory.GetFiles(dir, "*.csv", SearchOption.AllDirectories).Single();

                // As DataLogDisplay.openCsvFile reads it for the plot.
                var csv = new CsvFile(file);
                csv.loadFile();
                // An exclusive open throws if CsvFile still holds any handle on the log.
                using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }   // loading closes the file
                Assert.Equal(14, csv.getLabels().Count);
                // Both numeric columns come back as float values, in row order.
                Assert.Equal(new object[] { 12.5f, 13f }, csv.getData("trueRange_cm").Values.Select(s => s.Value));
                Assert.Equal(new object[] { 0f, 4f }, csv.getData("status").Values.Select(s => s.Value));

                string mixed = Path.Combine(dir, "mixed.csv");
                // The appended row has the text far in its third field, and the assertions below
                // expect that field to be the trueRange_cm column.
                File.WriteAllText(mixed, File.ReadAllText(file) + "3,2,far,0,0,0,0,0,33,0,15,15,0,30\n");
                var error = Assert.Throws<Error<CsvProcessorErrorCode>>(() =>
                    new CsvProcessor().collateMean(Path.Combine(dir, "results"), new List<string> { mixed }, new List<string> { "count", "trueRange_cm" }));
                Assert.Contains("'trueRange_cm'", error.msg());
                Assert.Contains("contains both numeric and string data", error.msg());
            }
            finally
            {
                // Deletion is recursive, so the log, mixed.csv and anything written for the
                // results path are removed together.
                Directory.Delete(dir, true);
            }
        }
    }
}
