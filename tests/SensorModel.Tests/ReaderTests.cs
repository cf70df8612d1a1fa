/*
 * Tests the text-file readers for ROIs, range adjustments and tuning parameters. Each reader
 * parses comma-separated values between braces, line by line, and reports a bad line with its
 * index and text. Each test writes its input into a fresh temp folder, which the constructor
 * creates and Dispose removes. The tuning reader is a process-wide singleton, so WithTuningFile
 * points its private file path at the test file by reflection and puts the app-data path back
 * afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using API;
using Xunit;
using static API.VL53L1_SERIAL_COMMS_DLL;

namespace SensorModel.Tests
{
    public class ReaderTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "SensorModelTests_" + Guid.NewGuid().ToString("N"));

        public ReaderTests() { Directory.CreateDirectory(m_dir); }

        public void Dispose() { Directory.Delete(m_dir, true); }

        private string Write(string name, string text)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RoiReaderReadsLeftBottomRightTopBetweenBraces()
        {
            // Text before or after the braces and a space after a comma do not change the parsed
            // values.
            var reader = new ROI_Reader(Write("rois.txt", "zone 1 {0,0,7,7}\n{8, 2,15,9} right\n"));
            Assert.Equal(new[]
            {
                new VL53L1_ROI { left = 0, bottom = 0, right = 7, top = 7 },
                new VL53L1_ROI { left = 8, bottom = 2, right = 15, top = 9 },
            }, reader.RoiList);
        }

        [Fact]
        public void RoiReaderRejectsALineWithoutFourValues()
        {
            string path = Write("rois.txt", "{0,0,7,7}\n{8,0,15}\n");
            var e = Assert.ThrowsAny<Exception>(() => new ROI_Reader(path));
            // The bad definition is on the second line yet is reported as Line1, so lines are
            // counted from zero.
            Assert.Contains("Line1:", e.Message);
            Assert.Contains("Incorrect ROI definition:8,0,15.", e.Message);
        }

        [Fact]
        public void RangeAdjustReaderReadsAllValuesInFileOrder()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;   // the reader parses with the current culture
            try
            {
                var reader = new RangeAdjustReader(Write("adjust.txt", "{1,2.5}\n{-3}\n"));
                // The values of every line go into one flat list in file order, and a line may
                // hold a single value.
                Assert.Equal(new[] { 1f, 2.5f, -3f }, reader.Data);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RangeAdjustReaderRejectsANonNumber()
        {
            string path = Write("adjust.txt", "{1,2}\n{3,x}\n");
            var e = Assert.ThrowsAny<Exception>(() => new RangeAdjustReader(path));
            // As with ROIs, the second line is reported as Line1, followed by the text that failed
            // to parse.
            Assert.Contains("Line1:", e.Message);
            Assert.Contains("Parse Fail in :3,x.", e.Message);
        }

        /// <summary>
        /// The singleton reads a fixed file under the user's app-data folder; it is pointed at a
        /// file in this test's folder instead (and back afterwards), so no user file is touched
        /// and concurrent test runs do not share it. Each test gives the file its own write time,
        /// so the reader sees a changed file.
        /// </summary>
        private void WithTuningFile(string text, DateTime writeTime, Action<TuningParamReader, string> test)
        {
            TuningParamReader reader = TuningParamReader.getTuningParamReader();
            // The path field is private, so it is read and replaced by reflection, and its
            // app-data value is kept for the finally block.
            FieldInfo pathField = typeof(TuningParamReader).GetField("m_tuningParamFilePath", BindingFlags.NonPublic | BindingFlags.Instance);
            object appDataPath = pathField.GetValue(reader);
            string path = Write("VL53L1_TuningParameters.txt", text);
            File.SetLastWriteTime(path, writeTime);
            pathField.SetValue(reader, path);
            try
            {
                test(reader, path);
            }
            finally
            {
                // Restored even when the test throws, so later users of the singleton read their
                // own file again.
                pathField.SetValue(reader, appDataPath);
            }
        }

        [Fact]
        public void TuningParamReaderLoadsKeyValuePairsAndRereadsAChangedFile()
        {
            // The line starting with # yields no entry, and a space after the comma is accepted.
            WithTuningFile("# key, value\n{100,5}\n{101, 7}\n", new DateTime(2001, 1, 1), (reader, path) =>
            {
                reader.loadFile();
                Assert.True(reader.TuningParamsOkay);
                Assert.Equal(new[] { 100, 101 }, reader.TuningParamList.Select(p => p.ParamKey));
                Assert.Equal(new[] { 5, 7 }, reader.TuningParamList.Select(p => p.Value));

                File.WriteAllText(path, "{102,9}\n");
                // A write time one day after the first makes the reader treat the file as changed.
                File.SetLastWriteTime(path, new DateTime(2001, 1, 2));
                reader.loadFile();   // a newer write time replaces the list instead of adding to it
                Assert.Equal(new[] { 102 }, reader.TuningParamList.Select(p => p.ParamKey));
            });
        }

        [Fact]
        public void TuningParamReaderRejectsAMalformedPair()
        {
            // A write time unused by the other test stops the singleton from treating this file as
            // one it has already loaded.
            WithTuningFile("{100,5}\n{101,x}\n", new DateTime(2002, 1, 1), (reader, path) =>
            {
                var e = Assert.ThrowsAny<Exception>(() => reader.loadFile());
                Assert.Contains("Line1:", e.Message);
                Assert.Contains("tuning Param Parse Fail in :101,x.", e.Message);
                Assert.EndsWith("Loading default file.", e.Message);   // no default installed next to the assembly
                // A single bad pair marks the whole load as failed, even though the first pair was
                // valid.
                Assert.False(reader.TuningParamsOkay);
            });
        }
    }
}
