using System;

namespace SciChartUtilities
{
    /// <summary>
    /// The scrolling signal-rate plot of LiteSgnRateDisplayUserControl_SciChart plus the upper and
    /// lower rate thresholds: the threshold range display (and its XAML) plotting the signal rate.
    /// </summary>
    public class ThresholdSgnRateDisplayUserControl_SciChart : ThresholdRangeDisplayUserControl_SciChart
    {
        protected override string SeriesName { get { return "Signal Rate(mcps)"; } }

        protected override Single plotValue(API.RangeData rangeData)
        {
            return rangeData.signalRate_Mcps;
        }

        protected override void readAxisLimits(out double min, out double max)
        {
            min = 0;
            max = m_generalSettings.SignalRateDisplayMax.getVal();
        }

        /// <summary>
        /// The signal-rate thresholds, in Mcps.
        /// </summary>
        protected override void readThresholds(out Single upper, out Single lower)
        {
            upper = m_rangeSettings.RateThresholdHighMcps.getVal();
            lower = m_rangeSettings.RateThresholdLowMcps.getVal();
        }
    }
}
