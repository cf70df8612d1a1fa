using System;
using System.Windows.Media;
using Utilities;
using API;
using System.Collections.Generic;
using System.Linq;
using SciChartUtilities;

namespace SensorModel
{
	/// <summary>
	/// Turns each zone's latest range into a heatmap colour, moves the colour scale to fit the
	/// scene, and drives display brightness from the nearest reading.
	/// </summary>
	public class Heatmap
	{
		/// <summary>
		/// Sensor ranges arrive in centimetres while the colour and brightness settings are in
		/// millimetres, so every range is multiplied by this before comparison.
		/// </summary>
		private const float cMmPerCm = 10;
		/// <summary>
		/// The limit filters hold this many frames of per-zone values, so the median-based colour
		/// scale settles over several frames rather than jumping every frame.
		/// </summary>
		private const int cLimitsRefreshFrames = 5;

		private RangeSettings m_rangeSettings;

		private List<RangeData> m_rangeData;

		private HeatmapSettings m_heatmapSettings = new HeatmapSettings();

		private RangeFinder m_rangeFinder = null;

		private ColourGenerator m_colourGenerator = new ColourGenerator();

		private List<RangeColourGradientItem> m_minRangeColourGradientLimits;
		private List<RangeColourGradientItem> m_maxRangeColourGradientLimits;

		private float m_mean_mm = 0.0f;
		private float m_median_mm = 0.0f;
		private float m_peak_mm = 0.0f;
		private float m_min_mm = 0.0f;

		private DataFilter m_minDataFilter;
		private DataFilter m_maxDataFilter;
		private DataFilter m_meanDataFilter;
		private DataFilter m_medianDataFilter;

		private bool m_monitorCtrlIsSet = false;
		private MonitorCtrl m_monitorCtrl;

		public Heatmap(RangeSettings rangeSettings)
		{
			m_rangeSettings = rangeSettings;
			initialiseRangeColourGradientLUTs();
			// Filter capacity is the maximum zone count times the frame count, so a full set of
			// zones can be kept for every refresh frame.
			m_minDataFilter = new DataFilter((int)VL53L1_SERIAL_COMMS_DLL.MaxRoi * cLimitsRefreshFrames, false);
			m_maxDataFilter = new DataFilter((int)VL53L1_SERIAL_COMMS_DLL.MaxRoi * cLimitsRefreshFrames, false);
			m_medianDataFilter = new DataFilter((int)VL53L1_SERIAL_COMMS_DLL.MaxRoi * cLimitsRefreshFrames, false);
			m_meanDataFilter = new DataFilter((int)VL53L1_SERIAL_COMMS_DLL.MaxRoi * cLimitsRefreshFrames, false);
		}

		/// <summary>
		/// Builds the step tables used by stepped auto colour depth. Minimum steps run from 100 to
		/// 2500 mm in 100 mm steps (25 entries), and maximum steps run from 500 to 3000 mm in 500
		/// mm steps (6 entries).
		/// </summary>
		public void initialiseRangeColourGradientLUTs()
		{
			try
			{
				int currentMinimum = 100;
				int currentMaximum = 500;

				m_minRangeColourGradientLimits = new List<RangeColourGradientItem>();
				m_maxRangeColourGradientLimits = new List<RangeColourGradientItem>();

				while (currentMinimum <= 2500)
				{
					// Each minimum step has its transition points just above its value, e.g. 300
					// mm has 304 and 302.
					m_minRangeColourGradientLimits.Add(new RangeColourGradientItem(currentMinimum, currentMinimum + 4, currentMinimum + 2));
					currentMinimum = currentMinimum + 100;
				}

				while (currentMaximum <= 3000)
				{
					// Each maximum step has its transition points below its value, e.g. 1000 mm
					// has 990 and 980.
					m_maxRangeColourGradientLimits.Add(new RangeColourGradientItem(currentMaximum, currentMaximum - 10, currentMaximum - 20));
					currentMaximum = currentMaximum + 500;
				}
			}
			catch (Exception ex)
			{
			}
		}

		//Find the nearest/closest index to the selected value in a given list
		public int findNearestIndex(List<RangeColourGradientItem> list, float value)
		{
			// On a tie the earlier index is kept because only a strictly smaller distance replaces
			// it. An empty list returns 0, which callers then use as an index.
			float minDist = float.MaxValue;
			int found = 0;

			for (int i = 0; i < list.Count; i++)
			{
				float dist = Math.Abs((float)((list[i].Data)) - value);
				if (dist < minDist)
				{
					found = i;
					minDist = dist;
				}
			}
			return found;
		}

		public HeatmapSettings settings()
		{
			return m_heatmapSettings;
		}

		/// <summary>
		/// Call once per frame before getRangeColour, because it takes the newest measurement list
		/// that the colours are read from.
		/// </summary>
		public void update()
		{
			try
			{
				if (m_rangeFinder == null)
				{
					m_rangeFinder = RangeFinder.GetRangeFinder();
				}

				m_rangeData = m_rangeFinder.RangeMeasurementData;

				// Off leaves the user's fixed gradient limits untouched; only Stepped or Median
				// rewrite them here.
				if (m_heatmapSettings.AutoColourDepth.getVal() == HeatmapParameters.AutoColourDepth.Stepped)
				{
					calcSteppedRangeColourGradientLimits();
				}

				if (m_heatmapSettings.AutoColourDepth.getVal() == HeatmapParameters.AutoColourDepth.Median)
				{
					calcMedianRangeColourGradientLimits();
				}
			}
			catch (Exception ex)
			{
			}
		}

		public Color getMinColour()
		{
			return Colors.Crimson;
		}

		public Color getRangeColour(int roi)
		{
			// Crimson is returned for zones with no data, an invalid status, or an id beyond the
			// configured object count, the same colour getMinColour reports.
			Color colour = Colors.Crimson;
			try
			{
				if (m_rangeData != null)
				{
					if (m_rangeData.Count > roi)
					{
						if (m_rangeData[roi].status == 0 && m_rangeData[roi].roiId < m_rangeSettings.TotalObjects)
						{
							float lowRange_mm = m_heatmapSettings.RangeColourGradientMinMm.getVal();
							float highRange_mm = m_heatmapSettings.RangeColourGradientMaxMm.getVal();

							float rangeMeasurement_mm = m_rangeData[roi].trueRange_cm * cMmPerCm;

							if (m_heatmapSettings.RangeFilterSamples.OverrideDflt)
							{
								rangeMeasurement_mm = m_rangeData[roi].trueRangeFilter_cm.median(m_heatmapSettings.RangeFilterSamples.getVal()) * cMmPerCm;
							}

							float selectedRange_percent = 0;

							// Clamping into [min, max] keeps the percentage between 0 and 100.
							// Equal min and max give 0% rather than dividing by zero.
							rangeMeasurement_mm = Utility.greaterOf(lowRange_mm, rangeMeasurement_mm);
							rangeMeasurement_mm = Utility.lesserOf(highRange_mm, rangeMeasurement_mm);

							// Example: a 750 mm reading with limits 500..1000 gives
							// (750-500)*100/500 = 50%.
							selectedRange_percent = (highRange_mm != lowRange_mm) ? (rangeMeasurement_mm - lowRange_mm) * 100 / (highRange_mm - lowRange_mm) : 0;

							if (m_heatmapSettings.GrayScale.getVal())
							{
								colour = m_colourGenerator.GetGrayScale(250, 50, selectedRange_percent);
							}
							else
							{
								colour = m_colourGenerator.GetBlendedColor(selectedRange_percent);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
			return colour;
		}

		//Calculate the closest/nearest Ranging value in RangeColourGradientMin to user approx. measured ranging value and 
		//calculate the closest/nearest Ranging value in RangeColourGradientMax to user approx. measured ranging value
		public void calcSteppedRangeColourGradientLimits()
		{
			try
			{
				// Calculate the minimum and maximum ranging values from all the ROIs
				calcMeanSpatialRange_mm();

				int roiCount = m_rangeSettings.RoiCount;

				int nearestMedianMinimumIndex = findNearestIndex(m_minRangeColourGradientLimits, m_min_mm);
				int nearestMedianMaximumIndex = findNearestIndex(m_maxRangeColourGradientLimits, m_peak_mm);

             	// When the nearest step lies above the closest reading, the floor drops one step
             	// so that reading stays inside the scale.
             	if (m_min_mm < m_minRangeColourGradientLimits[nearestMedianMinimumIndex].Data && nearestMedianMinimumIndex > 0)
                {
					nearestMedianMinimumIndex = nearestMedianMinimumIndex - 1;
					m_heatmapSettings.RangeColourGradientMinMm.setVal(m_minRangeColourGradientLimits[nearestMedianMinimumIndex].Data);
				}

				// When the farthest reading lies beyond the nearest step, the ceiling rises one
				// step so the far zones are not clipped.
				if (m_peak_mm > m_maxRangeColourGradientLimits[nearestMedianMaximumIndex].Data && nearestMedianMaximumIndex < m_maxRangeColourGradientLimits.Count - 1)
				{
					nearestMedianMaximumIndex = nearestMedianMaximumIndex + 1;
					m_heatmapSettings.RangeColourGradientMaxMm.setVal(m_maxRangeColourGradientLimits[nearestMedianMaximumIndex].Data);
				}

				float RangeColourGradientMin_mm = m_heatmapSettings.RangeColourGradientMinMm.getVal();
				float RangeColourGradientMax_mm = m_heatmapSettings.RangeColourGradientMaxMm.getVal();
				float nearestRangeColourGradientMin_mm = m_minRangeColourGradientLimits[nearestMedianMinimumIndex].Data;
				float nearestRangeColourGradientMax_mm = m_maxRangeColourGradientLimits[nearestMedianMaximumIndex].Data;

				// A step above the current floor is adopted only once the closest reading passes
				// its upper transition; otherwise the floor moves down a step once the reading
				// falls below the lower transition.
				if (nearestRangeColourGradientMin_mm > RangeColourGradientMin_mm) //Min hysteresis
				{
					if (m_min_mm > m_minRangeColourGradientLimits[nearestMedianMinimumIndex].UpperTransition )
					{
						m_heatmapSettings.RangeColourGradientMinMm.setVal(m_minRangeColourGradientLimits[nearestMedianMinimumIndex].Data);
					}
				}
				else
				{
					if (m_min_mm < m_minRangeColourGradientLimits[nearestMedianMinimumIndex].LowerTransition)
					{
						int idx = nearestMedianMinimumIndex;
						if (idx > 0)
						{
							idx = nearestMedianMinimumIndex - 1;
						}
						m_heatmapSettings.RangeColourGradientMinMm.setVal(m_minRangeColourGradientLimits[idx].Data);
					}
				}

				// A step below the current ceiling is adopted only once the peak falls under its
				// lower transition; otherwise the ceiling moves up a step once the peak exceeds
				// the upper transition.
				if (nearestRangeColourGradientMax_mm < RangeColourGradientMax_mm) //Max hysteresis
				{
					if (m_peak_mm < m_maxRangeColourGradientLimits[nearestMedianMaximumIndex].LowerTransition)
					{
						m_heatmapSettings.RangeColourGradientMaxMm.setVal(m_maxRangeColourGradientLimits[nearestMedianMaximumIndex].Data);
					}
				}
				else
				{
					if (m_peak_mm > m_maxRangeColourGradientLimits[nearestMedianMaximumIndex].UpperTransition)
					{
						int idx = nearestMedianMaximumIndex;
						if (idx < m_maxRangeColourGradientLimits.Count - 1)
						{
							idx = nearestMedianMaximumIndex + 1;
						}
						m_heatmapSettings.RangeColourGradientMaxMm.setVal(m_maxRangeColourGradientLimits[idx].Data);
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Centres the colour scale on the filtered median with equal headroom each side, wide
		/// enough to cover both the filtered minimum and maximum.
		/// </summary>
		public void calcMedianRangeColourGradientLimits()
		{
			try
			{
				int roiCount = m_rangeSettings.RoiCount;

				// Calculate the minimum and maximum ranging values from all the ROIs
				calcMeanSpatialRange_mm();

				// Calculate the approximate median ranging value from all the ROIs
				calcMedianSpatialRange_mm();

				// Filter the computed median, maximum and minimum values over a series of samples (from all the ROIs)
				float median_mm = m_medianDataFilter.median(roiCount * cLimitsRefreshFrames);
				float max_mm = m_maxDataFilter.median(roiCount * cLimitsRefreshFrames);
				float min_mm = m_minDataFilter.median(roiCount * cLimitsRefreshFrames);

				// Find the delta between the three reference values to calculate the range ceiling and floor from the median
				float lowerDelta_mm = Math.Abs(median_mm - min_mm);
				float upperDelta_mm = Math.Abs(max_mm - median_mm);

				// Find the greater of the two deltas to ensure that the final range floor and ceiling entry will always encompass
				// the minimum and maximum ranging data values
				float rangeDelta_mm = Utility.greaterOf<float>(lowerDelta_mm, upperDelta_mm);

				// Convert the median, maximum and minimum data values to integer mm units (to reduce jitter)
				min_mm = (float)(Math.Floor((median_mm - rangeDelta_mm) / 1) * 1);
				max_mm = (float)(Math.Ceiling((median_mm + rangeDelta_mm) / 1) * 1);

				// The floor is held at zero when median minus delta goes below zero, so it stays
				// below the readings.
				m_heatmapSettings.RangeColourGradientMinMm.setVal((int)Math.Max(0f, min_mm));
				m_heatmapSettings.RangeColourGradientMaxMm.setVal((int)Math.Abs(max_mm));
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Must run before the stepped or median limit calculations, which read m_min_mm, m_peak_mm
		/// and the filters it feeds.
		/// </summary>
		public void calcMeanSpatialRange_mm()
		{
			float peak = float.MinValue;
			float min = float.MaxValue;

			int roiCount = m_rangeSettings.RoiCount;

			try
			{
				if (roiCount == 0)
				{
					m_mean_mm = 0.0f;
					m_median_mm = 0.0f;
				}

				// Starting from the extreme float values means any valid reading replaces them. If
				// no zone is valid they stay extreme, and the stepped lookup then picks an end of
				// the table.
				m_peak_mm = peak;
				m_min_mm = min;

				float total = 0.0f;

				for (int roi = 0; roi < roiCount; roi++)
				{
					float rangeMeasurement_mm = m_rangeData[roi].trueRange_cm * cMmPerCm;

					if (m_heatmapSettings.RangeFilterSamples.OverrideDflt)
					{
						rangeMeasurement_mm = m_rangeData[roi].trueRangeFilter_cm.median(m_heatmapSettings.RangeFilterSamples.getVal()) * cMmPerCm;
					}

					// Only include data from valid readings
					if (m_rangeData[roi].status == 0)
					{
						total += rangeMeasurement_mm;

						if (rangeMeasurement_mm > m_peak_mm)
						{
							m_peak_mm = rangeMeasurement_mm;
							// A filter is fed only when a new extreme is found, so one frame may
							// add several values to it, not one per frame.
							m_maxDataFilter.add(m_peak_mm);
						}

						if (rangeMeasurement_mm < m_min_mm)
						{
							m_min_mm = rangeMeasurement_mm;
							m_minDataFilter.add(m_min_mm);
						}
					}
				}

				// The total holds only valid zones but the divisor counts every zone, so invalid
				// zones pull the mean down.
				m_mean_mm = total / roiCount;
				m_meanDataFilter.add(m_mean_mm);
			}
			catch (Exception ex)
			{
			}
		}

		public void calcMedianSpatialRange_mm()
		{
			try
			{
				if (m_rangeSettings.RoiCount == 0)
				{
					m_median_mm = 0.0f;
				}

				float[] data;

				if (m_heatmapSettings.RangeFilterSamples.OverrideDflt)
				{
					//Include only object with a valid status (equals 0)
					data = m_rangeData.Cast<RangeData>().Where(data2 => data2.status == 0).Select(data2 => data2.trueRangeFilter_cm.median(m_heatmapSettings.RangeFilterSamples.getVal())).ToArray<float>();
				}
				else
				{
					//Include only object with a valid status (equals 0)
					data = m_rangeData.Cast<RangeData>().Where(data2 => data2.status == 0).Select(data2 => data2.trueRange_cm).ToArray<float>();
				}

                if (data.Length > 0)
                {
					Array.Sort(data);

					// For an even count this takes the upper of the two middle values, e.g. index
					// 2 of four.
					m_median_mm = data[data.Length / 2] * cMmPerCm;

					m_medianDataFilter.add(m_median_mm);
				}

			}
			catch (Exception ex)
			{
			}
		}

		public void shutDown()
		{
			m_heatmapSettings.saveWebCamSettings();

			// Passing null forces the default gamma ramp, so the display goes back to its captured
			// brightness on exit.
			adjustDisplayBrightness(null, true);
		}

		public void stop()
		{
			adjustDisplayBrightness(null, true);
		}

		public void adjustDisplayBrightness(List<RangeData> rangeData, bool setDefaultBrightness = false)
		{
			HeatmapParameters.BrightnessAdjustMode adjustMode = m_heatmapSettings.BrightnessAdjustMode.getVal();

			if (rangeData == null)
			{
				setDefaultBrightness = true;
			}

			if (adjustMode == HeatmapParameters.BrightnessAdjustMode.On)
			{
				if (!m_monitorCtrlIsSet)
				{
					try
					{
						m_monitorCtrl = new MonitorCtrl();
						m_monitorCtrlIsSet = true;
					}
					catch (Exception ex)
					{   // Suppress exception
						Console.WriteLine(ex.Message);
					}
				}

				if (m_monitorCtrlIsSet)
				{
					try
					{
						// Only the first zone controls brightness. Default brightness is restored
						// only when explicitly requested or no data is given; an error status
						// alone leaves the last level in place.
						if (!setDefaultBrightness && (rangeData[0].status != rangeData[0].errorCode))
						{
							//calculate the new brightness level
							byte brightness = CalculateByteBrightness(rangeData[0].trueRangeSmoothed);

							// set the new brightness level
							m_monitorCtrl.SetBrightness(brightness);
						}
						else if (setDefaultBrightness)
						{
							//No range data, or delta threshold too high, reset brightness
							m_monitorCtrl.SetDefaultBrightness();
						}
					}
					catch (Exception ex)
					{   // Suppress exception
						Console.WriteLine(ex.Message);
					}
				}
			}
		}

		// Find a new brightness percentage adjust factor from a range measurement
		private int CalculateBrightnessPercentage(float rangeMeasurement_cm)
		{
			int brightnessPercentage;

			int maxBrightness = m_heatmapSettings.MaxDisplayBrightness.getVal();
			int minBrightness = m_heatmapSettings.MinDisplayBrightness.getVal();
			float maxRange_cm = m_heatmapSettings.MaxBrightnessAdjustRangeMm.getVal() / cMmPerCm;
			float minRange_cm = m_heatmapSettings.MinBrightnessAdjustRangeMm.getVal() / cMmPerCm;

			if (rangeMeasurement_cm <= minRange_cm)
			{
				brightnessPercentage = minBrightness; // Minimum brightnessPercentage adjustment or minimum positive target distance
			}
			else if (rangeMeasurement_cm >= maxRange_cm)
			{
				brightnessPercentage = maxBrightness; // Maximum brightnessPercentage adjustment
			}
			else
			{
				// Positive target distance so set the display to a percentage of its normal brightness in the 
				// range of MinDisplayBrightness to MaxDisplayBrightness
				float normalisedRange = (rangeMeasurement_cm - minRange_cm) / (maxRange_cm - minRange_cm);
				// Example with defaults 20..100% over 5..40 cm: a 22.5 cm reading gives 0.5*80+20
				// = 60%.
				brightnessPercentage = (int)(normalisedRange * (maxBrightness - minBrightness)) + minBrightness;
			}

			return brightnessPercentage;
		}

		//Calculate the diplay brightness from UI values Min Brightness, Max Brightness, Min Adjust Range, and Max Adjust Range:
		//The brightness adjustment = MinDisplayBrightness + normalisedRange * (MaxDisplayBrightness - MinDisplayBrightness)
		private byte CalculateByteBrightness(float rangeMeasurement_cm)
		{
			byte brightness;

			int brightnessPercentage = CalculateBrightnessPercentage(rangeMeasurement_cm);

			// 100% maps to 128, which SetBrightness adds to 128 to give a ramp multiplier of 256,
			// the identity ramp. Lower percentages scale the multiplier down from there.
			brightness = (byte)((brightnessPercentage / (float)100) * (float)128);

			return brightness;
		}
	}
}
