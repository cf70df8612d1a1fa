using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using API;
using Utilities;
using Xunit;
using static API.VL53L1_SERIAL_COMMS_DLL;

namespace SensorModel.Tests
{
    public class CalibrationTests : SimulatedSensorTest
    {
        [Fact]
        public void CalibratesAtTheHeightGivenAndTheSavedCalibrationCorrectsRangingAfterReconnect()
        {
            Connect();   // Proximity, the default mode
            TargetMm = 162;   // what the sensor measures of a target placed at the calibration height
            Set(Settings.OffsetCalHeight, 150);
            Environment.SetEnvironmentVariable("VL53L1_SIM_XTALK_KCPS", "12.5");
            var autoCal = ReadyAutoCal();

            autoCal.performRefSpadAutoCal();
            autoCal.performXTalkAutoCal();
            autoCal.performOffsetAutoCal();

            Assert.Equal(AutoCalibration.OverallCalState.OffsetCalibrated, autoCal.SystemCalState);
            var cal = autoCal.Data;
            Assert.NotEqual(0, cal.RefSpadEnableCount);
            Assert.Equal(cal.RefSpadEnableCount, cal.RefSpadEnables.Sum(b => Convert.ToString(b, 2).Count(c => c == '1')));
            Assert.Equal(12.5f, cal.XTalkPlaneOffset_kcps);
            Assert.Equal(150 - 162, cal.InnerOffset);

            // Next session: the sensor boots uncalibrated; the calibration file saved above is
            // loaded and written to it.
            Join();
            Connect();
            Sensor.AutoCal.load(Id.PartIdStr);
            Assert.True(Sensor.AutoCal.CalDataLoaded);
            // A file found at start-up asks the user whether to keep it; with no prompt registered
            // the data is kept, but the prompt's Dispatcher.Invoke<T> is missing from Mono's WindowsBase.
            Sensor.AutoCal.Data.CalDataCheckRequired = false;
            Sensor.AutoCal.writeCalData();
            var data = StartRanging();
            Read(data);

            Assert.InRange(data[0].trueRange_cm, 14.9f, 15.1f);
        }

        [Fact]
        public void SavingKeepsTheCalibrationJustMadeAndEachModesFileHoldsItsOwnOffset()
        {
            Connect();   // Proximity, the default mode
            var autoCal = ReadyAutoCal();
            TargetMm = 162;
            Set(Settings.OffsetCalHeight, 150);
            autoCal.performOffsetAutoCal();   // saved to the Proximity file
            Settings.RangingMode.setVal(RangingMode.Ranging);   // no Ranging file yet: nothing to prompt about
            TargetMm = 220;
            Set(Settings.OffsetCalHeight, 200);
            autoCal.performOffsetAutoCal();   // saved to the Ranging file
            autoCal.save(Id.PartIdStr);   // the calibration tab's Save button
            var file = new CalibrationData();
            file.load(RangingMode.Proximity, Settings.VL53L1Device.getVal(), false);
            Assert.Equal(-12, file.InnerOffset);
            file.load(RangingMode.Ranging, Settings.VL53L1Device.getVal(), false);
            Assert.Equal(-20, file.InnerOffset);
        }

        [Fact]
        public void AMultiZoneCalibrationTakenBackFromMemoryKeepsEveryZone()
        {
            Connect();
            var autoCal = ReadyAutoCal();
            Settings.RangingMode.setVal(RangingMode.MultiZone);   // no calibration file yet: nothing to prompt about
            Settings.RoiMode.setVal(RoiMode.Roi3x3);
            TargetMm = 162;
            Set(Settings.OffsetCalHeight, 150);
            autoCal.performOffsetAutoCal();   // kept in memory for this ROI mode
            float[] offsets = autoCal.Data.MzOffsetData;

            Assert.Equal(Utility.Status.Okay, autoCal.loadFromMemory(Id.PartIdStr));   // as on coming back to Roi3x3
            Assert.Equal(offsets, autoCal.Data.MzOffsetData);
            uint roiCount = 0;
            var zones = new VL53L1_SingleRoiOffsetCalData[MaxRoi];
            autoCal.Data.getMzOffsetData(ref roiCount, ref zones);
            Assert.Equal(offsets, zones.Take((int)roiCount).Select(z => z.rangeOffset));
        }

        /// <summary>
        /// AutoCalibration only checks that the SensorSystem singleton exists; that can't be built
        /// under Mono (PresentationCore), so it gets one whose constructor has not run.
        /// </summary>
        AutoCalibration ReadyAutoCal()
        {
            typeof(AutoCalibration).GetField("m_sensorSystem", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(Sensor.AutoCal, FormatterServices.GetUninitializedObject(typeof(SensorSystem)));
            return Sensor.AutoCal;
        }
    }
}
