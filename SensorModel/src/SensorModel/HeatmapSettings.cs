/*
 * Builds one tunable setting object per heatmap display parameter, each bound to the getter,
 * setter, limits and default of a single shared HeatmapParameters instance. Numeric parameters use
 * NumericSetting with upper and lower limits; enum and bool parameters use a plain Setting seeded
 * with the parameter's current value. After every setting exists, the constructor syncs the four
 * webcam overlay values (X/Y offset, zoom, transparency) with an INI file in the device's app-data
 * folder. If that file exists, its values are loaded into the settings; otherwise the file is
 * created and seeded from the settings. saveWebCamSettings writes the same four keys back, so the
 * file round-trips with the loader.
 */
using System;
using System.IO;

using Utilities;
using SensorModel;

namespace SensorModel
{
    /// <summary>
    /// Holds the heatmap settings and the overlay-file persistence; callers reach each setting
    /// through the read-only properties below.
    /// </summary>
    public class HeatmapSettings
    {
        /// <summary>
        /// Every setting is built from m_heatmapParams, which is already set here because C# field
        /// initializers run before the constructor body. The four overlay settings must exist
        /// before loadWebCamSettings runs at the end.
        /// </summary>
        public HeatmapSettings()
        {
            // Arguments are passed in the order upper limit, lower limit, default, setter, getter,
            // mode. X offset is the only setting here created with FORCE_DFLT_SETTING; every other
            // numeric setting uses PRESERVE_DEVICE_INITIAL_STATE.
            m_xoffset = new NumericSetting<int>(
                                    m_heatmapParams.XOffsetUpperLimit(),
                                    m_heatmapParams.XOffsetLowerLimit(),
                                    m_heatmapParams.XOffsetDflt(),
                                    m_heatmapParams.setXOffset,
                                    m_heatmapParams.getXOffset,
                                    Setting<int>.Mode.FORCE_DFLT_SETTING);

            // Same argument layout as X offset, but with the device-initial-state mode.
            m_yoffset = new NumericSetting<int>(
                                    m_heatmapParams.YOffsetUpperLimit(),
                                    m_heatmapParams.YOffsetLowerLimit(),
                                    m_heatmapParams.YOffsetDflt(),
                                    m_heatmapParams.setYOffset,
                                    m_heatmapParams.getYOffset,
                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Zoom is a float setting, so its limits and default come from the float overloads of
            // HeatmapParameters.
            m_zoom = new NumericSetting<float>(
                                    m_heatmapParams.ZoomUpperLimit(),
                                    m_heatmapParams.ZoomLowerLimit(),
                                    m_heatmapParams.ZoomDflt(),
                                    m_heatmapParams.setZoom,
                                    m_heatmapParams.getZoom,
                                    Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Transparency is the second float overlay value that loadWebCamSettings and
            // saveWebCamSettings persist.
            m_transparency = new NumericSetting<float>(
                                    m_heatmapParams.TransparencyUpperLimit(),
                                    m_heatmapParams.TransparencyLowerLimit(),
                                    m_heatmapParams.TransparencyDflt(),
                                    m_heatmapParams.setTransparency,
                                    m_heatmapParams.getTransparency,
                                    Setting<float>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // The min/max colour pair are independent settings; nothing in this class checks that
            // the minimum stays below the maximum.
            m_mincolour = new NumericSetting<int>(
                                    m_heatmapParams.MinColourUpperLimit(),
                                    m_heatmapParams.MinColourLowerLimit(),
                                    m_heatmapParams.MinColourDflt(),
                                    m_heatmapParams.setMinColour,
                                    m_heatmapParams.getMinColour,
                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_maxcolour = new NumericSetting<int>(
                                    m_heatmapParams.MaxColourUpperLimit(),
                                    m_heatmapParams.MaxColourLowerLimit(),
                                    m_heatmapParams.MaxColourDflt(),
                                    m_heatmapParams.setMaxColour,
                                    m_heatmapParams.getMaxColour,
                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // The gradient bounds are in millimetres, as their names state, and each has its own
            // limits and default from HeatmapParameters.
            m_RangeColourGradientMinMm = new NumericSetting<int>(
                                    m_heatmapParams.RangeColourGradientMinMmUpperLimit(),
                                    m_heatmapParams.RangeColourGradientMinMmLowerLimit(),
                                    m_heatmapParams.RangeColourGradientMinMmDflt(),
                                    m_heatmapParams.setRangeColourGradientMinMm,
                                    m_heatmapParams.getRangeColourGradientMinMm,
                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_RangeColourGradientMaxMm = new NumericSetting<int>(
                                    m_heatmapParams.RangeColourGradientMaxMmUpperLimit(),
                                    m_heatmapParams.RangeColourGradientMaxMmLowerLimit(),
                                    m_heatmapParams.RangeColourGradientMaxMmDflt(),
                                    m_heatmapParams.setRangeColourGradientMaxMm,
                                    m_heatmapParams.getRangeColourGradientMaxMm,
                                    Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // Enum and bool settings use a different constructor: setter, getter, then the
            // parameter's current value as the initial value, then the mode. They have no limits,
            // and all of them use OVERRIDE_ALWAYS.
            m_AutoColourDepth = new Setting<HeatmapParameters.AutoColourDepth>(
                                            m_heatmapParams.setAutoColourDepth,
                                            m_heatmapParams.getAutoColourDepth,
                                            m_heatmapParams.getAutoColourDepth(),
                                            Setting<HeatmapParameters.AutoColourDepth>.Mode.OVERRIDE_ALWAYS);

            m_SensorOrientation = new Setting<HeatmapParameters.SensorOrientation>(
                                            m_heatmapParams.setSensorOrientation,
                                            m_heatmapParams.getSensorOrientation,
                                            m_heatmapParams.getSensorOrientation(),
                                            Setting<HeatmapParameters.SensorOrientation>.Mode.OVERRIDE_ALWAYS);

            m_brightnessAdjustMode = new Setting<HeatmapParameters.BrightnessAdjustMode>(
                                            m_heatmapParams.setBrightnessAdjustMode,
                                            m_heatmapParams.getBrightnessAdjustMode,
                                            m_heatmapParams.getBrightnessAdjustMode(),
                                            Setting<HeatmapParameters.BrightnessAdjustMode>.Mode.OVERRIDE_ALWAYS);

            // The brightness settings are two separate min/max pairs: display brightness and the
            // range in millimetres over which brightness is adjusted. Each pair is limited only by
            // its own bounds.
            m_maxDisplayBrightness = new NumericSetting<int>(
                                            m_heatmapParams.MaxDisplayBrightnessUpperLimit(),
                                            m_heatmapParams.MaxDisplayBrightnessLowerLimit(),
                                            m_heatmapParams.MaxDisplayBrightnessDflt(),
                                            m_heatmapParams.setMaxDisplayBrightness,
                                            m_heatmapParams.getMaxDisplayBrightness,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_minDisplayBrightness = new NumericSetting<int>(
                                            m_heatmapParams.MinDisplayBrightnessUpperLimit(),
                                            m_heatmapParams.MinDisplayBrightnessLowerLimit(),
                                            m_heatmapParams.MinDisplayBrightnessDflt(),
                                            m_heatmapParams.setMinDisplayBrightness,
                                            m_heatmapParams.getMinDisplayBrightness,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_maxBrightnessAdjustRangeMm = new NumericSetting<int>(
                                            m_heatmapParams.MaxBrightnessAdjustRangeMmUpperLimit(),
                                            m_heatmapParams.MaxBrightnessAdjustRangeMmLowerLimit(),
                                            m_heatmapParams.MaxBrightnessAdjustRangeMmDflt(),
                                            m_heatmapParams.setMaxBrightnessAdjustRangeMm,
                                            m_heatmapParams.getMaxBrightnessAdjustRangeMm,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            m_minBrightnessAdjustRangeMm = new NumericSetting<int>(
                                            m_heatmapParams.MinBrightnessAdjustRangeMmUpperLimit(),
                                            m_heatmapParams.MinBrightnessAdjustRangeMmLowerLimit(),
                                            m_heatmapParams.MinBrightnessAdjustRangeMmDflt(),
                                            m_heatmapParams.setMinBrightnessAdjustRangeMm,
                                            m_heatmapParams.getMinBrightnessAdjustRangeMm,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // The range filter sample count is a numeric setting whose bounds come from
            // HeatmapParameters like the others.
            m_rangeFilterSamples = new NumericSetting<int>(
                                            m_heatmapParams.RangeFilterSamplesUpperLimit(),
                                            m_heatmapParams.RangeFilterSamplesLowerLimit(),
                                            m_heatmapParams.RangeFilterSamplesDflt(),
                                            m_heatmapParams.setRangeFilterSamples,
                                            m_heatmapParams.getRangeFilterSamples,
                                            Setting<int>.Mode.PRESERVE_DEVICE_INITIAL_STATE);

            // The grayscale flag is seeded from getGrayScale() at construction time, so it starts
            // from whatever value the parameter object holds then.
            m_grayScale = new Setting<bool>( m_heatmapParams.setGrayScale,
                                             m_heatmapParams.getGrayScale,
                                             m_heatmapParams.getGrayScale(),
                                             Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // The webcam-detected flag is stored like any other bool setting, with no detection
            // logic in this class.
            m_webcamDetected = new Setting<bool>(m_heatmapParams.setWebcamDetected,
                                                 m_heatmapParams.getWebcamDetected,
                                                 m_heatmapParams.getWebcamDetected(),
                                                 Setting<bool>.Mode.OVERRIDE_ALWAYS);

            // This must stay the last step: it reads and writes m_xoffset, m_yoffset, m_zoom and
            // m_transparency, which would still be null if the call came earlier.
            loadWebCamSettings();

        }

        /// <summary>
        /// There are two paths. An existing overlay file is loaded into the four settings; a
        /// missing one is created and filled with the settings' current values, so the next start
        /// takes the load path.
        /// </summary>
        private void loadWebCamSettings()
        {
            // The folder is per device name, so each device type keeps its own overlay file; the
            // path is joined with a Windows backslash.
            string folder = Utility.appDataDir(SensorId.DeviceName);
            string webCamSettings = folder + "\\overlay.txt";
            if (File.Exists(webCamSettings))
            {
                // The locals start at 0 and are filled by reference from the OVERLAY section, one
                // key each.
                int x = 0;
                int y = 0;
                float z = 0;
                float t = 0;
                IniFile ini = new IniFile(webCamSettings);
                ini.ReadDataItem<int>(cOverlaySectionStr, cXOffsetStr, ref x);
                ini.ReadDataItem<int>(cOverlaySectionStr, cYOffsetStr, ref y);
                ini.ReadDataItem<float>(cOverlaySectionStr, cZoomStr, ref z);
                ini.ReadDataItem<float>(cOverlaySectionStr, cTransparencyStr, ref t);

                // overrideDflt is switched on for all four settings before any setVal and switched
                // off again after, so the loaded values are written while the override is active.
                // Changing this order would apply the file values under the settings' normal mode.
                m_xoffset.overrideDflt(true);
                m_yoffset.overrideDflt(true);
                m_zoom.overrideDflt(true);
                m_transparency.overrideDflt(true);

                // The values are applied in the same X, Y, zoom, transparency order in which they
                // were read.
                m_xoffset.setVal(x);
                m_yoffset.setVal(y);
                m_zoom.setVal(z);
                m_transparency.setVal(t);

                m_xoffset.overrideDflt(false);
                m_yoffset.overrideDflt(false);
                m_zoom.overrideDflt(false);
                m_transparency.overrideDflt(false);
            }
            else
            {
                //create the file
                FileStream fs = new FileStream(webCamSettings, FileMode.Create);
                // The empty file is closed before IniFile opens the same path, so no handle from
                // the FileStream is still held when the writes start.
                fs.Close();
                try
                {
                    IniFile ini = new IniFile(webCamSettings);
                    // The file is seeded with the values the settings already hold at this point,
                    // which come from HeatmapParameters.
                    ini.WriteDataItem<int>(cOverlaySectionStr, cXOffsetStr, m_xoffset.getVal());
                    ini.WriteDataItem<int>(cOverlaySectionStr, cYOffsetStr, m_yoffset.getVal());
                    ini.WriteDataItem<float>(cOverlaySectionStr, cZoomStr, m_zoom.getVal());
                    ini.WriteDataItem<float>(cOverlaySectionStr, cTransparencyStr, m_transparency.getVal());
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged, so a write failure propagates out of
                    // loadWebCamSettings and the constructor.
                    throw;
                }
            }
        }

        /// <summary>
        /// This writes the current overlay values under the same section and key names the loader
        /// reads. It does not create the file itself and relies on the loader having done so at
        /// construction.
        /// </summary>
        public void saveWebCamSettings()
        {
            string folder = Utility.appDataDir(SensorId.DeviceName);
            string webCamSettings = folder + "\\overlay.txt";
            IniFile ini = new IniFile(webCamSettings);
            ini.WriteDataItem<int>(cOverlaySectionStr, cXOffsetStr, m_xoffset.getVal());
            ini.WriteDataItem<int>(cOverlaySectionStr, cYOffsetStr, m_yoffset.getVal());
            ini.WriteDataItem<float>(cOverlaySectionStr, cZoomStr, m_zoom.getVal());
            ini.WriteDataItem<float>(cOverlaySectionStr, cTransparencyStr, m_transparency.getVal());
        }

        /// <summary>
        /// Each property returns the setting object built in the constructor, so callers change
        /// values through that object's own methods rather than through this class.
        /// </summary>
        public NumericSetting<int> XOffset { get { return m_xoffset; } }
        public NumericSetting<int> YOffset { get { return m_yoffset; } }
        public NumericSetting<float> Zoom { get { return m_zoom; } }
        public NumericSetting<float> Transparency { get { return m_transparency; } }
        public NumericSetting<int> MinColour { get { return m_mincolour; } }
        public NumericSetting<int> MaxColour { get { return m_maxcolour; } }
        public NumericSetting<int> RangeColourGradientMinMm { get { return m_RangeColourGradientMinMm; } }
        public NumericSetting<int> RangeColourGradientMaxMm { get { return m_RangeColourGradientMaxMm; } }

        public NumericSetting<int> MaxDisplayBrightness { get { return m_maxDisplayBrightness; } }
        public NumericSetting<int> MinDisplayBrightness { get { return m_minDisplayBrightness; } }
        public NumericSetting<int> MaxBrightnessAdjustRangeMm { get { return m_maxBrightnessAdjustRangeMm; } }
        public NumericSetting<int> MinBrightnessAdjustRangeMm { get { return m_minBrightnessAdjustRangeMm; } }

        public NumericSetting<int> RangeFilterSamples { get { return m_rangeFilterSamples; } }
        public Setting<bool> GrayScale { get { return m_grayScale; } }
        public Setting<bool> WebcamDetected { get { return m_webcamDetected; } }
        public Setting<HeatmapParameters.AutoColourDepth> AutoColourDepth { get { return m_AutoColourDepth; } }
        public Setting<HeatmapParameters.SensorOrientation> SensorOrientation { get { return m_SensorOrientation; } }
        public Setting<HeatmapParameters.BrightnessAdjustMode> BrightnessAdjustMode { get { return m_brightnessAdjustMode; } }

        /// <summary>
        /// Backing fields, all assigned once in the constructor.
        /// </summary>
        private NumericSetting<int> m_xoffset;
        private NumericSetting<int> m_yoffset;
        private NumericSetting<float> m_zoom;
        private NumericSetting<float> m_transparency;
        private NumericSetting<int> m_mincolour;
        private NumericSetting<int> m_maxcolour;
        private NumericSetting<int> m_RangeColourGradientMinMm;
        private NumericSetting<int> m_RangeColourGradientMaxMm;
        private NumericSetting<int> m_maxDisplayBrightness;
        private NumericSetting<int> m_minDisplayBrightness;
        private NumericSetting<int> m_maxBrightnessAdjustRangeMm;
        private NumericSetting<int> m_minBrightnessAdjustRangeMm;
        private NumericSetting<int> m_rangeFilterSamples;
        private Setting<HeatmapParameters.AutoColourDepth> m_AutoColourDepth;
        private Setting<HeatmapParameters.SensorOrientation> m_SensorOrientation;
        private Setting<HeatmapParameters.BrightnessAdjustMode> m_brightnessAdjustMode;
        private Setting<bool> m_grayScale;
        private Setting<bool> m_webcamDetected;
        /// <summary>
        /// These section and key names are shared by load and save; renaming one breaks reading of
        /// files that were already written.
        /// </summary>
        private string cOverlaySectionStr = "OVERLAY";
        private string cXOffsetStr = "XOFFSET";
        private string cYOffsetStr = "YOFFSET";
        private string cZoomStr = "ZOOM";
        private string cTransparencyStr = "TRANSPARENCY";
        /// <summary>
        /// This single parameter object is the target of every setter and getter bound above, so
        /// all the settings act on the same underlying state.
        /// </summary>
        private HeatmapParameters m_heatmapParams = new HeatmapParameters();
    }

}
