using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using API;
using Utilities;
using Xunit;
using static API.VL53L1_SERIAL_COMMS_DLL;

namespace SensorModel.Tests
{
    /// <summary>
    /// The simulated sensor (stubs/native/vl53l1_sim.c) and SensorApi's comms flag are process-wide
    /// and these tests set environment variables, so they run one at a time, apart from all others.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SimulatedSensorCollection
    {
        public const string Name = "Simulated sensor";
    }

    /// <summary>
    /// The model joined to the simulated sensor the way SensorSystem's constructor joins it
    /// (SensorSystem itself needs PresentationCore), with Utility.appDataDir in a temp folder.
    /// </summary>
    [Collection(SimulatedSensorCollection.Name)]
    public abstract class SimulatedSensorTest : IDisposable
    {
        static readonly string[] s_envVars = { "VL53L1_SIM_TARGET_MM", "VL53L1_SIM_XTALK_KCPS", "VL53L1_SIM_NO_SENSOR", "XDG_DATA_HOME" };
        readonly Dictionary<string, string> m_savedEnv = s_envVars.ToDictionary(v => v, Environment.GetEnvironmentVariable);
        protected readonly string TempDir = Path.Combine(Path.GetTempPath(), "sensormodel-tests-" + Guid.NewGuid().ToString("N"));
        protected VL53L1_NucleoApi Api;
        protected SensorId Id;
        protected RangeSensor1_0 Sensor;
        protected RangeSettings_1_0 Settings => Sensor.rangeSettings();

        protected SimulatedSensorTest()
        {
            // LocalApplicationData under Mono; a subfolder, so that even without MONO_IOMAP the
            // backslash-named folders of appDataDir stay inside TempDir.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(TempDir, "data"));
            TargetMm = 1000;
            Join();
        }

        protected void Join()
        {
            Api = new VL53L1_NucleoApi(SensorId.DeviceName, false, false, true);
            Id = new SensorId(Api, true, true);
            Sensor = new RangeSensor1_0(Api, Id, new Stopwatch(), true);
        }

        /// <summary>The distance the simulated sensor measures.</summary>
        protected static float TargetMm
        {
            set { Environment.SetEnvironmentVariable("VL53L1_SIM_TARGET_MM", value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>As SensorSystem.detectDevice does when offline.</summary>
        protected void Connect()
        {
            Api.initialiseComms(false);
            if (Api.CommsInitialised)
                Id.readId();
        }

        /// <summary>As RangeFinder.start does: range data sized to the mode, then initialise.</summary>
        protected List<RangeData> StartRanging()
        {
            Sensor.updateRangeData();
            Sensor.initialise();
            return Enumerable.Range(0, Settings.TotalObjects).Select(_ => new RangeData()).ToList();
        }

        /// <summary>Multi-zone ranging over a preset's ROIs, the nearest object of each.</summary>
        protected List<RangeData> StartMultiZone(RoiMode roiMode)
        {
            Settings.RangingMode.setVal(RangingMode.MultiZone);
            Settings.OutputMode.setVal(OutputMode.Nearest);
            Settings.RoiMode.setVal(roiMode);
            return StartRanging();
        }

        /// <summary>Reads frames as RangeFinder's thread does; returns whether the last was new.</summary>
        protected bool Read(List<RangeData> data, int frames = 1)
        {
            bool newData = false;
            for (int i = 0; i < frames; i++)
                Sensor.readRange(ref data, out newData, out Utility.Status _);
            return newData;
        }

        protected static void Set<T>(Setting<T> setting, T value)
        {
            setting.overrideDflt(true);
            setting.setVal(value);
        }

        public void Dispose()
        {
            Sensor.closeDataLog();
            Api.closeComms();                            // SensorApi's static comms flag
            VL53L1_SERIAL_COMMS_DLL.commsTerminate();    // the simulated sensor stops ranging
            foreach (var v in m_savedEnv)
                Environment.SetEnvironmentVariable(v.Key, v.Value);
            if (Directory.Exists(TempDir))
                Directory.Delete(TempDir, true);
        }
    }

    public class DeviceTests : SimulatedSensorTest
    {
        [Fact]
        public void DetectsAndIdentifiesTheSensor()
        {
            Connect();

            Assert.Equal(SensorApi.DeviceDetectState.SensorDetected, Api.DeviceDetectStatus);
            Assert.True(Api.CommsInitialised);
            Assert.Contains("ready", Api.CommsInitMsg);
            Assert.Equal("VL53L1 simulated sensor, API 6.0.1.2112", Id.ApiVersionStr);
            Assert.Equal("31:15:2B", Id.PartIdStr);   // wafer, x, y of the simulated centre sensor
            Assert.Equal("AA", Id.DeviceTypeStr);     // its module type and revision
            Assert.Equal("10", Id.DeviceRevStr);
            Assert.Equal("6.0.1.2112", Id.FwVersionStr);
        }

        [Fact]
        public void ReportsSensorNotDetected()
        {
            Environment.SetEnvironmentVariable("VL53L1_SIM_NO_SENSOR", "1");

            Connect();

            Assert.Equal(SensorApi.DeviceDetectState.SensorNotDetected, Api.DeviceDetectStatus);
            Assert.False(Api.CommsInitialised);
        }

        [Fact]
        public void RangesFollowTheTargetDistance()
        {
            Connect();
            Settings.RangingMode.setVal(RangingMode.Ranging);
            var data = StartRanging();

            TargetMm = 750;
            Assert.True(Read(data));
            Assert.Equal(0u, data[0].status);
            Assert.InRange(data[0].trueRange_cm, 74.8f, 75.2f);

            TargetMm = 420;
            Assert.True(Read(data));
            Assert.InRange(data[0].trueRange_cm, 41.8f, 42.2f);
        }

        [Fact]
        public void MultiZoneFillsOneEntryPerRoi()
        {
            Connect();
            TargetMm = 600;
            var data = StartMultiZone(RoiMode.Roi3x3);

            Read(data, 9);   // one ROI per frame

            Assert.Equal(9, data.Count);
            for (int roi = 0; roi < 9; roi++)
            {
                Assert.Equal((uint)roi, data[roi].roiId);
                Assert.Equal(0u, data[roi].status);
                Assert.InRange(data[roi].trueRange_cm, 59.8f, 60.2f);
            }
        }

        [Fact]
        public void ProximityFollowsTheThresholdsSet()
        {
            Connect();   // Proximity is the default mode
            Set(Settings.ProxThreshMm, 300);
            Set(Settings.ProxThreshMmHysteresis, 40);
            var data = StartRanging();

            TargetMm = 290;
            Read(data);
            Assert.Equal(RangeData.ProximityState.Near, data[0].proximity);
            TargetMm = 330;   // inside the hysteresis band: stays near
            Read(data);
            Assert.Equal(RangeData.ProximityState.Near, data[0].proximity);
            TargetMm = 350;
            Read(data);
            Assert.Equal(RangeData.ProximityState.Far, data[0].proximity);
        }

        [Fact]
        public void AutonomousReportsInsideTheDistanceWindowAndAppliesTheSignalLimit()
        {
            Connect();
            Settings.RangingMode.setVal(RangingMode.Autonomous);
            Settings.ThresholdDetectionMode.setVal(ThresholdDetectionMode.DistanceOnly);
            Settings.DistanceThresholdMode.setVal(ThresholdMode.Inside);
            Set(Settings.DistanceThresholdLow, 500);
            Set(Settings.DistanceThresholdHigh, 900);
            var data = StartRanging();

            TargetMm = 700;
            Assert.True(Read(data));
            Assert.Equal(0u, data[0].status);
            Assert.InRange(data[0].trueRange_cm, 69.8f, 70.2f);
            TargetMm = 950;
            Assert.False(Read(data));
            Assert.Equal(255u, data[0].status);   // nothing reported

            Set(Settings.SignalLimit, Settings.SignalLimit.UpperLimit);   // more than a target at 700 mm returns
            TargetMm = 700;
            data = StartRanging();
            Read(data);
            Assert.Equal(2u, data[0].status);   // signal below the limit
        }
    }
}
