using System;
using Utilities;

namespace SensorModel
{
	/// <summary>
	/// Holds the heatmap, display brightness and filtering values with their allowed limits and
	/// defaults. The setters do not enforce the limits; callers must clamp to them.
	/// </summary>
	public class HeatmapParameters
	{
		public enum BrightnessAdjustMode
		{
			Off = 0,
			On
		}

		public enum AutoColourDepth
		{
			Off = 0,
			Stepped,
			Median,
		}

		public enum SensorOrientation
		{
			Normal = 0,
			Clockwise90,
			Clockwise180,
			Clockwise270
		}

		// Initialise member variables
		private int m_minColour;

		private float m_zoom;

		private float m_transparency;

		private int m_maxColour;

		private int m_xOffset;
		private int m_yOffset;

		private int m_rangeColourGradientMinMm = cRangeColourGradientMinMmDfltVal;
		private int m_rangeColourGradientMaxMm = cRangeColourGradientMaxMmDfltVal;

		private AutoColourDepth m_autoColourDepth = AutoColourDepth.Off;

		private bool m_grayScale = false;

		private bool m_webcamDetected = false;

		// Record the last used sensor orientation value
		private SensorOrientation m_sensorOrientation = SensorOrientation.Normal;

		// Record the last used brightness adjustment mode
		private BrightnessAdjustMode m_brightnessAdjustMode = BrightnessAdjustMode.Off;

		// Record the last used brightness adjustment parameters
		private int m_maxDisplayBrightness = cMaxDisplayBrightnessDfltVal;
		private int m_minDisplayBrightness = cMinDisplayBrightnessDfltVal;
		private int m_maxBrightnessAdjustRangeMm = cMaxBrightnessAdjustRangeMmDfltVal;
		private int m_minBrightnessAdjustRangeMm = cMinBrightnessAdjustRangeMmDfltVal;

		// Record the last used range filter samples value
		private int m_rangeFilterSamples = cRangeFilterSamplesDfltVal;

		// Heatmap Min Colour Min/Max limits
		private const int cMinColourUpperLimit = 500;
		private const int cMinColourLowerLimit = 0;
		private const int cMinColourDfltVal = 0;

		// Heatmap Zoom Min/Max limits
		private const float cZoomUpperLimit = 10;
		private const float cZoomLowerLimit = 1;
		private const float cZoomDfltVal = 1;

		// Heatmap Transparency Min/Max limits
		private const float cTransparencyUpperLimit = 0.9f;
		private const float cTransparencyLowerLimit = 0.1f;
		private const float cTransparencyDfltVal = 0.5f;

		// Heatmap Max Colour Min/Max limits
		private const int cMaxColourUpperLimit = 755;
		private const int cMaxColourLowerLimit = 255;
		/// <summary>
		/// The default maximum colour equals the upper limit of 755.
		/// </summary>
		private const int cMaxColourDfltVal = cMaxColourUpperLimit;

		// Heatmap X Offset Min/Max limits
		private const int cXOffsetUpperLimit = 480;
		private const int cXOffsetLowerLimit = -cXOffsetUpperLimit;
		private const int cXOffsetDfltVal = 0;

		// Heatmap Y Offset Min/Max limits
		private const int cYOffsetUpperLimit = 480;
		private const int cYOffsetLowerLimit = -cYOffsetUpperLimit;
		private const int cYOffsetDfltVal = 0;

		// Heatmap Range Colour Gradient Minimum Min/Max limits
		private const int cRangeColourGradientMinMmUpperLimit = 5000;
		private const int cRangeColourGradientMinMmLowerLimit = 0;
		private const int cRangeColourGradientMinMmDfltVal = 100;

		// Adjustment for fixed Colour Gradient Range
		private const int cRangeColourGradientMarginMm = 200;

		// Heatmap Range Colour Gradient Maximum Min/Max limits
		private const int cRangeColourGradientMaxMmUpperLimit = 5000;
		/// <summary>
		/// The gradient maximum may not go below 200 mm, which keeps it above the default minimum
		/// of 100 mm.
		/// </summary>
		private const int cRangeColourGradientMaxMmLowerLimit = 200;
		private const int cRangeColourGradientMaxMmDfltVal = 2000;

		// Maximum brightness to use for monitor adjustment (when objects are within the adjustment range)
		private const int cMaxDisplayBrightnessUpperLimit = 100;
		/// <summary>
		/// The maximum brightness floor equals the minimum brightness ceiling of 60, so the maximum
		/// can never be set below the minimum.
		/// </summary>
		private const int cMaxDisplayBrightnessLowerLimit = 60;
		private const int cMaxDisplayBrightnessDfltVal = 100;

		// Minimum brightness to use for monitor adjustment (when objects are outside the adjustment range)
		private const int cMinDisplayBrightnessUpperLimit = 60;
		private const int cMinDisplayBrightnessLowerLimit = 5;
		private const int cMinDisplayBrightnessDfltVal = 20;

		// Range at which maximum brightness is to be used for display adjustment
		private const int cMaxBrightnessAdjustRangeMmUpperLimit = 1000;
		/// <summary>
		/// The maximum adjust range starts at 200 mm, the top of the minimum adjust range, which
		/// keeps the interpolation span non-zero.
		/// </summary>
		private const int cMaxBrightnessAdjustRangeMmLowerLimit = 200;
		private const int cMaxBrightnessAdjustRangeMmDfltVal = 400;

		// Range at which minimum brightness is to be used for display adjustment
		private const int cMinBrightnessAdjustRangeMmUpperLimit = 200;
		private const int cMinBrightnessAdjustRangeMmLowerLimit = 50;
		private const int cMinBrightnessAdjustRangeMmDfltVal = 50;

		// Range filter samples Min/Max limits
		private const int cRangeFilterSamplesUpperLimit = 10;
		private const int cRangeFilterSamplesLowerLimit = 1;
		/// <summary>
		/// A value of 1 means the median is taken over a single sample, which is the plain latest
		/// reading.
		/// </summary>
		private const int cRangeFilterSamplesDfltVal = 1;

		// Initialisation and redraw values
		private const int cMaxColour = 755;
		private const float cZoom = 1;
		private const float cTransparency = 0.5f;

		/// <summary>
		/// Only zoom, transparency and maximum colour are set here; the other fields keep their
		/// initialisers or zero.
		/// </summary>
		public HeatmapParameters()
		{
			m_zoom = cZoom;
			m_transparency = cTransparency;
			m_maxColour = cMaxColour;
		}

		// Heatmap Zoom Min/Max accessor definitions
		public float ZoomUpperLimit()
		{
			return cZoomUpperLimit;
		}

		public float ZoomLowerLimit()
		{
			return cZoomLowerLimit;
		}

		public float ZoomDflt()
		{
			return cZoomDfltVal;
		}

		public float getZoom()
		{
			return m_zoom;
		}

		public void setZoom(float data)
		{
			m_zoom = data;
		}

		// Heatmap Transparency Min/Max accessor definitions
		public float TransparencyUpperLimit()
		{
			return cTransparencyUpperLimit;
		}

		public float TransparencyLowerLimit()
		{
			return cTransparencyLowerLimit;
		}

		public float TransparencyDflt()
		{
			return cTransparencyDfltVal;
		}

		public float getTransparency()
		{
			return m_transparency;
		}

		public void setTransparency(float data)
		{
			m_transparency = data;
		}

		// Heatmap Min Colour Min/Max accessor definitions
		public int MinColourUpperLimit()
		{
			return cMinColourUpperLimit;
		}

		public int MinColourLowerLimit()
		{
			return cMinColourLowerLimit;
		}

		public int MinColourDflt()
		{
			return cMinColourDfltVal;
		}

		public int getMinColour()
		{
			return m_minColour;
		}

		public void setMinColour(int data)
		{
			m_minColour = data;
		}

		// Heatmap Max Colour Min/Max accessor definitions
		public int MaxColourUpperLimit()
		{
			return cMaxColourUpperLimit;
		}

		public int MaxColourLowerLimit()
		{
			return cMaxColourLowerLimit;
		}

		public int MaxColourDflt()
		{
			return cMaxColourDfltVal;
		}

		public int getMaxColour()
		{
			return m_maxColour;
		}

		public void setMaxColour(int data)
		{
			m_maxColour = data;
		}

		// Heatmap X Offset Min/Max accessor definitions
		public int XOffsetUpperLimit()
		{
			return cXOffsetUpperLimit;
		}

		public int XOffsetLowerLimit()
		{
			return cXOffsetLowerLimit;
		}

		public int XOffsetDflt()
		{
			return cXOffsetDfltVal;
		}

		public int getXOffset()
		{
			return m_xOffset;
		}

		public void setXOffset(int data)
		{
			m_xOffset = data;
		}

		// Heatmap Y Offset Min/Max accessor definitions
		public int YOffsetUpperLimit()
		{
			return cYOffsetUpperLimit;
		}

		public int YOffsetLowerLimit()
		{
			return cYOffsetLowerLimit;
		}

	    public int YOffsetDflt()
		{
			return cYOffsetDfltVal;
		}

		public int getYOffset()
		{
			return m_yOffset;
		}

		public void setYOffset(int data)
		{
			m_yOffset = data;
		}

		// Heatmap Range Colour Gradient Minimum
		public int RangeColourGradientMinMmUpperLimit()
		{
			return cRangeColourGradientMinMmUpperLimit;
		}

		public int RangeColourGradientMinMmLowerLimit()
		{
			return cRangeColourGradientMinMmLowerLimit;
		}

		public int RangeColourGradientMinMmDflt()
		{
			return cRangeColourGradientMinMmDfltVal;
		}

		public int getRangeColourGradientMinMm()
		{
			return m_rangeColourGradientMinMm;
		}

		public void setRangeColourGradientMinMm(int data)
		{
			m_rangeColourGradientMinMm = data;
		}

		// Heatmap Range Colour Gradient Maximum
		public int RangeColourGradientMaxMmUpperLimit()
		{
			return cRangeColourGradientMaxMmUpperLimit;
		}

		public int RangeColourGradientMaxMmLowerLimit()
		{
			return cRangeColourGradientMaxMmLowerLimit;
		}

		public int RangeColourGradientMaxMmDflt()
		{
			return cRangeColourGradientMaxMmDfltVal;
		}

		public int getRangeColourGradientMaxMm()
		{
			return m_rangeColourGradientMaxMm;
		}

		public void setRangeColourGradientMaxMm(int data)
		{
			m_rangeColourGradientMaxMm = data;
		}

		// Auto heatmap colour depth accessor definitions
		public AutoColourDepth getAutoColourDepth()
		{
			return m_autoColourDepth;
		}

		public void setAutoColourDepth(AutoColourDepth data)
		{
			m_autoColourDepth = data;
		}

		// Monochrome display accessor definitions
		public bool getGrayScale()
		{
			return m_grayScale;
		}

		public void setGrayScale(bool data)
		{
			m_grayScale = data;
		}

		// Webcam detected accessor definitions
		public bool getWebcamDetected()
		{
			return m_webcamDetected;
		}

		public void setWebcamDetected(bool data)
		{
			m_webcamDetected = data;
		}

		// Sensor orientation accessor definitions
		public SensorOrientation getSensorOrientation()
		{
			return m_sensorOrientation;
		}

		public void setSensorOrientation(SensorOrientation data)
		{
			m_sensorOrientation = data;
		}

		// Brightness adjustment mode accessor definitions
		public BrightnessAdjustMode getBrightnessAdjustMode()
		{
			return m_brightnessAdjustMode;
		}

		public void setBrightnessAdjustMode(BrightnessAdjustMode brightnessAdjustMode)
		{
			m_brightnessAdjustMode = brightnessAdjustMode;
		}

		// Maximum Brightness Min/Max accessor definitions
		public int MaxDisplayBrightnessUpperLimit()
		{
			return cMaxDisplayBrightnessUpperLimit;
		}

		public int MaxDisplayBrightnessLowerLimit()
		{
			return cMaxDisplayBrightnessLowerLimit;
		}

		public int MaxDisplayBrightnessDflt()
		{
			return cMaxDisplayBrightnessDfltVal;
		}

		public int getMaxDisplayBrightness()
		{
			return m_maxDisplayBrightness;
		}

		public void setMaxDisplayBrightness(int maxDisplayBrightness)
		{
			m_maxDisplayBrightness = maxDisplayBrightness;
		}

		// Minimum Brightness Min/Max accessor definitions
		public int MinDisplayBrightnessUpperLimit()
		{
			return cMinDisplayBrightnessUpperLimit;
		}

		public int MinDisplayBrightnessLowerLimit()
		{
			return cMinDisplayBrightnessLowerLimit;
		}

		public int MinDisplayBrightnessDflt()
		{
			return cMinDisplayBrightnessDfltVal;
		}

		public int getMinDisplayBrightness()
		{
			return m_minDisplayBrightness;
		}

		public void setMinDisplayBrightness(int minDisplayBrightness)
		{
			m_minDisplayBrightness = minDisplayBrightness;
		}

		// Maximum Brightness Adjustment Range Min/Max accessor definitions
		public int MaxBrightnessAdjustRangeMmUpperLimit()
		{
			return cMaxBrightnessAdjustRangeMmUpperLimit;
		}

		public int MaxBrightnessAdjustRangeMmLowerLimit()
		{
			return cMaxBrightnessAdjustRangeMmLowerLimit;
		}

		public int MaxBrightnessAdjustRangeMmDflt()
		{
			return cMaxBrightnessAdjustRangeMmDfltVal;
		}

		public int getMaxBrightnessAdjustRangeMm()
		{
			return m_maxBrightnessAdjustRangeMm;
		}

		public void setMaxBrightnessAdjustRangeMm(int maxBrightnessAdjustRangeMm)
		{
			m_maxBrightnessAdjustRangeMm = maxBrightnessAdjustRangeMm;
		}

		// Minimum Brightness Adjustment Range Min/Max accessor definitions
		public int MinBrightnessAdjustRangeMmUpperLimit()
		{
			return cMinBrightnessAdjustRangeMmUpperLimit;
		}

		public int MinBrightnessAdjustRangeMmLowerLimit()
		{
			return cMinBrightnessAdjustRangeMmLowerLimit;
		}

		public int MinBrightnessAdjustRangeMmDflt()
		{
			return cMinBrightnessAdjustRangeMmDfltVal;
		}

		public int getMinBrightnessAdjustRangeMm()
		{
			return m_minBrightnessAdjustRangeMm;
		}

		public void setMinBrightnessAdjustRangeMm(int minBrightnessAdjustRangeMm)
		{
			m_minBrightnessAdjustRangeMm = minBrightnessAdjustRangeMm;
		}

		// Range filter samples Min/Max accessor definitions
		public int RangeFilterSamplesUpperLimit()
		{
			return cRangeFilterSamplesUpperLimit;
		}

		public int RangeFilterSamplesLowerLimit()
		{
			return cRangeFilterSamplesLowerLimit;
		}

		public int RangeFilterSamplesDflt()
		{
			return cRangeFilterSamplesDfltVal;
		}

		public int getRangeFilterSamples()
		{
			return m_rangeFilterSamples;
		}

		public void setRangeFilterSamples(int data)
		{
			m_rangeFilterSamples = data;
		}
	}
}
