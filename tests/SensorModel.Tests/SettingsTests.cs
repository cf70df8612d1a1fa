/*
 * Builds the range and general settings without a connected device and checks how values, defaults
 * and limits behave. It covers forced defaults written at construction and display bounds that
 * move with each other and clamp. It also covers an override value kept apart from the mode
 * default, and limits and an offset-correction mode that follow the ranging mode.
 */
using System.Collections.Generic;
using API;
using Utilities;
using Xunit;
using static API.VL53L1_SERIAL_COMMS_DLL;

namespace SensorModel.Tests
{
    public class SettingsTests
    {
        /// <summary>Builds the settings the way SensorSystem and RangeSensor1_0 do (Nucleo board, VL53L1X part), without a device.</summary>
        private sealed class Rig
        {
            /// <summary>
            /// Records each size passed to the stats-filter resize callback, so a test can see
            /// which setters ran during construction.
            /// </summary>
            public readonly List<int> Resizes = new List<int>();
            public readonly RangeSettings_1_0 Range;
            public readonly GeneralSettings General;

            public Rig()
            {
                var api = new VL53L1_NucleoApi(SensorId.DeviceName, false, false, true);
                var sensorId = new SensorId(api, true, true);
                // The other callbacks are discarded because no test inspects them; only resizes
                // are recorded.
                Range = new RangeSettings_1_0(api, _ => { }, sensorId, Resizes.Add);
                // General receives the same RangingMode setting object as Range, so a mode set on
                // Range is the mode General sees.
                General = new GeneralSettings(_ => { }, Range.RangingMode);
            }
        }

        [Fact]
        public void ForcedDefaultsAreWrittenAtConstruction()
        {
            var rig = new Rig();
            // FORCE_DFLT_SETTING pushes the default through the setter, which resizes the stats filter.
            Assert.Equal(new[] { 20 }, rig.Resizes);
            Assert.Equal(20, rig.Range.StatsFilterSize.getVal());
            Assert.Equal(5, rig.Range.SmoothSamples.getVal());
            Assert.Equal(350, rig.Range.RangeDisplayUpper.getVal());
            Assert.Equal(1, rig.General.RangeFilterSamples.getVal());
            Assert.Equal(50, rig.General.ProxThreshMm.getVal());
        }

        [Fact]
        public void RangeDisplayMinAndMaxKeepTheirMarginAndClamp()
        {
            var general = new Rig().General;
            general.RangeDisplayMin.overrideDflt(true);
            // Overriding first makes setVal apply the value instead of only storing it, as
            // TimingBudget shows below for a setting that is not overriding.
            general.RangeDisplayMin.setVal(100);
            Assert.Equal(120, general.RangeDisplayMax.LowerLimit);      // dynamic limit: min + 20

            general.RangeDisplayMax.overrideDflt(true);
            Assert.Equal(280, general.RangeDisplayMin.UpperLimit);      // max (300) - 20
            general.RangeDisplayMax.setVal(50);                         // below the moving bound
            // 50 is below the lower limit of 120 that min 100 set, so the stored value is clamped
            // up to 120.
            Assert.Equal(120, general.RangeDisplayMax.getVal());
            Assert.Equal(280, general.RangeDisplayMin.UpperLimit);      // a clamped value does not move the min bound
        }

        [Fact]
        public void TimingBudgetOverrideStoresAppliesAndRestoresTheModeDefault()
        {
            var rig = new Rig();
            NumericSetting<int> budget = rig.Range.TimingBudget;
            Assert.Equal(30, budget.getVal());                          // device initial state kept

            budget.setVal(50);                                          // not overriding: only stored
            Assert.Equal(30, budget.getVal());
            // The stored value is held as the override while getVal still reports the device value
            // of 30.
            Assert.Equal(50, budget.overrideVal());

            budget.overrideDflt(true);
            Assert.Equal(50, budget.getVal());
            budget.setVal(60);                                          // overriding: applied at once
            Assert.Equal(60, budget.getVal());

            rig.Range.RangingMode.setVal(RangingMode.Autonomous);       // OVERRIDE_ALWAYS: straight to the device
            Assert.Equal(RangingMode.Autonomous, rig.Range.DeviceParameters.RangingMode);

            budget.overrideDflt(false);                                 // default re-read for the new mode
            // The value now differs from the starting 30 because the default is read for
            // Autonomous mode.
            Assert.Equal(96, budget.getVal());
            Assert.Equal(60, budget.overrideVal());

            budget.overrideDflt(true);                                  // re-enabling restores the last override
            Assert.Equal(60, budget.getVal());
        }

        [Theory]
        [InlineData(RangingMode.Proximity, 5)]
        [InlineData(RangingMode.Autonomous, 33)]
        public void TimingBudgetLowerLimitFollowsTheRangingMode(RangingMode rangingMode, int expected)
        {
            var range = new Rig().Range;
            // The lower limit changes with the mode, while the upper limit stays 1000 in both
            // cases.
            range.RangingMode.setVal(rangingMode);
            Assert.Equal(expected, range.TimingBudget.LowerLimit);
            Assert.Equal(1000, range.TimingBudget.UpperLimit);
        }

        [Theory]
        [InlineData(RangingMode.MultiZone, true, OffsetCorrectionMode.MultiRoi)]
        [InlineData(RangingMode.Ranging, true, OffsetCorrectionMode.SingleRoi)]
        [InlineData(RangingMode.MultiZone, false, OffsetCorrectionMode.Off)]
        public void ApplyOffsetCorrectionPicksTheModeForTheRangingMode(RangingMode rangingMode, bool enable, OffsetCorrectionMode expected)
        {
            var range = new Rig().Range;
            range.RangingMode.setVal(rangingMode);
            // Setting the opposite value first means the final setVal never repeats the current
            // value, whatever that value was at construction.
            range.ApplyOffsetCorrection.setVal(!enable);
            range.ApplyOffsetCorrection.setVal(enable);
            // MultiZone selects per-ROI correction and Ranging a single ROI, and disabling gives
            // Off even in MultiZone.
            Assert.Equal(expected, range.DeviceParameters.getOffsetCorrectionMode());
            Assert.Equal(enable, range.ApplyOffsetCorrection.getVal());
        }
    }
}
