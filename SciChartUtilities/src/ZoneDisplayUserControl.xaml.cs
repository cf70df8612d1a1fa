using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static API.VL53L1_DeviceParameters;
using static API.VL53L1_SERIAL_COMMS_DLL;
using SciChart.Charting;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting3D;
using SciChart.Charting3D.Axis;
using SciChart.Charting3D.Model;
using SciChart.Charting3D.PointMarkers;
using SciChart.Charting3D.Primitives;
using SciChart.Charting3D.RenderableSeries;
using SciChart.Data.Model;
using Utilities;


namespace SciChartUtilities
{
    /// <summary>
    /// Interaction logic for ZoneDisplayUserControl.xaml
    /// </summary>
    public partial class ZoneDisplayUserControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructor
        public ZoneDisplayUserControl()
        {
            // In the designer the sensor settings stay null, so code that reads them runs only
            // outside the designer (see loaded).
            if (!IsInDesignerMode)
            {
                m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utilities.Utility.methodName());
                m_rangeSettings = m_sensorSystem.rangeSettings();
                m_generalSettings = m_sensorSystem.generalSettings();
                m_heatmapSettings = m_sensorSystem.heatmapSettings();
            }

            m_colors.Add(Colors.Crimson);
            m_colors.Add(Colors.Blue);
            m_colors.Add(Colors.Purple);
            m_colors.Add(Colors.Green);

            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utilities.Utility.methodName());
            // Hooked before InitializeComponent so that assembly loads triggered while building
            // the XAML can be resolved from this assembly's folder.
            currentDomain.AssemblyResolve += LoadFromSameFolder;
            InitializeComponent();
            PointMarkerCombo.Items.Add(typeof(SpherePointMarker3D));
            PointMarkerCombo.Items.Add(typeof(CubePointMarker3D));
            PointMarkerCombo.Items.Add(typeof(PyramidPointMarker3D));
            PointMarkerCombo.Items.Add(typeof(CylinderPointMarker3D));


            // Raises SelectionChanged, which creates the initial sphere marker using the slider
            // values.
            PointMarkerCombo.SelectedIndex = 0;
            // Fixed label positions for the four corner zones, in shifted axis values. updateRoi
            // rebuilds this list with ids for the current grid.
            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = 8, Y_Coord = 0, Z_Coord = 7, RoiId = 0});
            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = 8, Y_Coord = 0, Z_Coord = -8, RoiId = 1 });
            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = -10, Y_Coord = 0, Z_Coord = 7, RoiId = 2 });
            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = -10, Y_Coord = 0, Z_Coord = -8, RoiId = 3 });

            // Six left, centre, right triples over indices 0..8, used only when exactly nine
            // points were plotted.
            m_ninePtinterpolationLines.Add(new InterpolationLine() { Left = 0, Centre = 1, Right = 2 });
            m_ninePtinterpolationLines.Add(new InterpolationLine() { Left = 3, Centre = 4, Right = 5 });
            m_ninePtinterpolationLines.Add(new InterpolationLine() { Left = 6, Centre = 7, Right = 8 });
            m_ninePtinterpolationLines.Add(new InterpolationLine() { Left = 1, Centre = 4, Right = 7 });
            m_ninePtinterpolationLines.Add(new InterpolationLine() { Left = 0, Centre = 4, Right = 8 });
            m_ninePtinterpolationLines.Add(new InterpolationLine() { Left = 6, Centre = 4, Right = 2 });

            // The XAML bindings for the series and the axis range resolve against this control.
            DataContext = this;
            OnPropertyChanged("YAxisRange");
            clearLineDisplay();
        }

        #endregion

        #region Private Members
        readonly ColourGenerator m_colourGenerator = new ColourGenerator();
        readonly API.RangeData m_rangeData = new API.RangeData();
        readonly List<Color> m_colors = new List<Color>();
        readonly SolidColorBrush m_rangePlotterColour = Brushes.Azure;
        private readonly Random _random = new Random();
        List<VL53L1_ROI> m_oldRoiList = new List<VL53L1_ROI>();
        XyzDataSeries3D<double> m_impulseRangeData = new XyzDataSeries3D<double>();
        XyzDataSeries3D<double> m_pointLineData = new XyzDataSeries3D<double>();
        DoubleRange m_yAxisRange = new DoubleRange(0, cMaxRange);

        System.ComponentModel.PropertyChangedEventHandler componentPropertyChanged;
        SensorModel.SensorSystem m_sensorSystem;
        DebugLog m_debugLog;
        SensorModel.GeneralSettings m_generalSettings;
        bool m_ranging = false;
        SensorModel.RangeSettings m_rangeSettings;
        SensorModel.HeatmapSettings m_heatmapSettings;
        bool m_customRoi = false;
        int m_oldRoiCount = 0;
        private AppDomain currentDomain = AppDomain.CurrentDomain;
        List<RoiAnnotation> m_roiAnnotationData = new List<RoiAnnotation>();
        List<InterpolationLine> m_ninePtinterpolationLines = new List<InterpolationLine>();


        #region Constants
        const int cDataFilterSamples = 5;
        const int cMilliSecsPerSec = 1000;
        const int cRange_cm_Max = 125;
        const int cRange_cm_Min = 0;
        const float cMmPerCm = 10;
        const double cMaxRange = 300.0;
        /// <summary>
        /// Half of the 16-unit X/Z plot. Doubled, it gives the axis range and grid area; as is, it
        /// is the shift applied to grid edges and labels.
        /// </summary>
        const uint cXZPlotOffset = 8;
       
        const string cUpperThreshTitleStr = "Upper Thresh";
        const string cLowerThreshTitleStr = "Lower Thresh";
        #endregion
        #endregion

        #region Public Members
        public static readonly RoutedEvent RangeConfigClickEvent = EventManager.RegisterRoutedEvent("RangeConfigClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoneDisplayUserControl));
        public static readonly RoutedEvent SPADAdjustmentClickEvent = EventManager.RegisterRoutedEvent("SPADAdjustmentClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoneDisplayUserControl));
        public static readonly RoutedEvent ClearFilterClickEvent = EventManager.RegisterRoutedEvent("ClearFilterClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoneDisplayUserControl));
        public static readonly RoutedEvent ContinualRangingEvent = EventManager.RegisterRoutedEvent("ContinualRangingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoneDisplayUserControl));
        public static readonly RoutedEvent ThresholdingEvent = EventManager.RegisterRoutedEvent("ThresholdingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoneDisplayUserControl));
        #endregion

        #region Designer Check
        public static bool IsInDesignerMode
        {
            // The designer overrides this property's default metadata to true. At run time it
            // stays false.
            get { return (bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue; }
        }
        #endregion

        #region Properties
        #region IPropertyChanged
        /// <summary>
        /// Implement IPropertyChanged to notify the world
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { componentPropertyChanged += value; }
            remove { componentPropertyChanged -= value; }
        }
        #endregion
        public bool ApplicationOnline
        {
            get
            {
                // Reports true only when a sensor system exists and is not offline, so it is
                // always false in the designer.
                bool online = false;
                if (m_sensorSystem != null)
                {
                    online = !m_sensorSystem.Offline;
                }
                return online;
            }
            set
            {
            }
        }
        public bool Ranging
        {
            get
            {
                return m_ranging;
            }
            set
            {
                m_ranging = value;
            }
        }
        public SciChart.Data.Model.IRange AxisRange
        {
            // Fixed at 0..16 to match the X/Z grid width. The setter ignores values.
            get { return new DoubleRange(0, 16); }
            set { }
        }

        /// <summary>
        /// Tick spacing for the X/Z axes over the 16-unit plot, which is 16 divided by the grid
        /// rows. For 3 rows the value is 5.
        /// </summary>
        int AxisMajorDelta
        {
            get
            {
                RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
                // 8 is default = 16 x 16 ROIs
                int axisMajorDelta = 8;
                if (roiMode == RoiMode.Roi3x3 || NinePointFlatSurfaceDetect)
                {
                    // 5.33 = 3 x 3 ROIs
                    axisMajorDelta = 5;
                }
                else if (roiMode == RoiMode.Roi4x4)
                {
                    //4 = 4 x 4 ROIs
                    axisMajorDelta = 4;
                }

                return axisMajorDelta;
            }

            set
            {
            }
        }

        public RoutedEventHandler RefreshHandler
        {
            get
            {
                return new RoutedEventHandler(refresh);

            }
            set { }
        }

        public XyzDataSeries3D<double> ImpulseRangeData
        {
            get { return m_impulseRangeData; }
            set { }
        }

        public XyzDataSeries3D<double> PointLineData
        {
            get { return m_pointLineData; }
            set { }
        }
        #endregion

        public class RoiAnnotation
        {
            public float X_Coord { get; set; }
            public float Y_Coord { get; set; }
            public float Z_Coord { get; set; }
            public int RoiId { get; set; }

        }
        public class InterpolationLine
        {
            public int Left { get; set; }
            public int Centre { get; set; }
            public int Right { get; set; }
        }

        #region Event Handlers        
        /// <summary>
        /// Event Handler for the Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
    
        public void loaded(object sender, RoutedEventArgs e)
        {

            if (!ZoneDisplayUserControl.IsInDesignerMode)
            {

                refreshDisplay();
                OnPropertyChanged("YAxisRange");
            }
        }

        #endregion

        #region Private Methods

        public delegate void NextPrimeDelegate();

        private void OnPropertyChanged(string name)
        {
            if (componentPropertyChanged != null)
            {
                componentPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        private void refreshXZAxes()
        {
         
        }

        public void start()
        {
            // Starting only redraws the ROI grid. Bars arrive through displayData.
            updateRoi();
        }

        public void resume()
        {
        }

        public void stop()
        {
            // Both series are replaced with empty ones, which clears bars and lines.
            clearDisplay();
        }

        public void reset()
        {
        }

        public void refreshDisplay()
        {
            OnPropertyChanged("ApplicationOnline");
            OnPropertyChanged("AxisMajorDelta");
            checkYAxis();
            updateRoi();
        }

        
       
        
         public void refresh(object sender, RoutedEventArgs e)
          {
              // Refreshes only while the 3D display is selected.
              if (m_rangeSettings.Opm3Display.getVal() == Mode3Display.DepthMap3D)
              {
                  refreshDisplay();
              }
          }

        public void suspendUpdates()
        {
        }

        public void displayData(ref List<API.RangeData> rangeData)
        {
            
            RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
            // Cell width in plot units. 8 is used for the default 2 x 2 grid.
            float roiSize = 8;
            uint totalMzObjects = (uint)m_rangeSettings.TotalMzObjects;
            uint objectsPerMzRoi = (uint)m_rangeSettings.ObjectsPerMzRoi;
            try                                 
            {


                if (roiMode == RoiMode.Roi3x3 || NinePointFlatSurfaceDetect)
                {
                    roiSize = 5.33f;
                }

                else if (roiMode == RoiMode.Roi4x4)
                {
                    roiSize = 4;
                }
               
                    else if (roiMode == RoiMode.RoiCustom || roiMode == RoiMode.Roi10x10)
                    {
                    // The 16 plot units are split into sqrt(RoiCount) cells: 9 ROIs give 5.33 and
                    // 16 give 4. Nine-point detection takes the first branch, which gives the same
                    // 5.33.
                    roiSize = (float)(16.0f / Math.Sqrt(m_rangeSettings.RoiCount));
                }

                // A fresh series is built each frame and published through OnPropertyChanged,
                // which is what makes the XAML binding switch to it. The property setters are
                // empty.
                m_impulseRangeData = new XyzDataSeries3D<double>();
                 checkYAxis();

                 // rangeData must hold at least totalMzObjects entries. A shorter list throws and
                 // ends up in the message box below.
                 for (int i = 0; i < totalMzObjects; i++)
                 {
                     // Only readings with status 0, a range below 1000 cm and a real number are
                     // plotted. The impulse series can therefore hold fewer points than
                     // totalMzObjects, and the line drawing below checks that count before
                     // indexing it.
                     if (rangeData[i].status == 0 && rangeData[i].trueRange_cm < 1000 && !Single.IsNaN(rangeData[i].trueRange_cm))
                     {
                         uint objectId = rangeData[i].objectId % objectsPerMzRoi;

                         float xPos = 0.0f;
                         float zPos = 0.0f;
                         // A ROI id inside RoiList takes its position from the ROI rectangle. Any
                         // other id falls back to the fixed-grid formula using roiSize.
                         if (roiMode == RoiMode.RoiCustom && rangeData[i].roiId < m_rangeSettings.RoiList.Count)
                         {
                             if (m_rangeSettings.OutputMode.getVal() == OutputMode.All)
                             {
                                 calculateXZVals(m_rangeSettings.RoiList[(int)rangeData[i].roiId], objectId, out xPos, out zPos);
                             }
                             else
                             {
                                 calculateXZVals(m_rangeSettings.RoiList[(int)rangeData[i].roiId], out xPos, out zPos);
                             }
                         }
                         else if (roiMode == RoiMode.Roi10x10 && rangeData[i].roiId < m_rangeSettings.RoiList.Count)
                         {
                             calculateXZVals(m_rangeSettings.RoiList[(int)rangeData[i].roiId], out xPos, out zPos);
                         }
                         else if (m_rangeSettings.OutputMode.getVal() == OutputMode.All)
                             {
                                 calculateXZVals(roiMode, rangeData[i].roiId, objectId, roiSize, out xPos, out zPos);
                         }
                             else
                             {
                                 calculateXZVals(roiMode, rangeData[i].roiId, roiSize, out xPos, out zPos);
                             }
                        float currentMZRange = rangeData[i].trueRange_cm;
                        // With the range filter override set, bar height and colour come from the
                        // filtered mean instead of the latest true range.
                        if (m_generalSettings.RangeFilterSamples.OverrideDflt == true)
                        {
                            currentMZRange = rangeData[i].trueRangeMean;
                        }
                             m_impulseRangeData.Append(xPos, currentMZRange, zPos, new PointMetadata3D(rangeColour(currentMZRange), 1, false, null));
                     }
                 }

                 OnPropertyChanged("ImpulseRangeData");
                 // The line series is replaced each frame, but it is published only by the
                 // branches that fill it or by clearLineDisplay.
                 m_pointLineData = new XyzDataSeries3D<double>();
                 if (m_generalSettings.FlatSurfaceDetectMode.getVal() == SensorModel.FlatSurfaceDetector.Mode.FivePtDetect)
                 {
                     
                     // Five-zone lines need exactly five ROIs with all five readings plotted.
                     // Otherwise the lines are cleared.
                     if (roiMode == RoiMode.RoiCustom && m_rangeSettings.RoiCount == 5 && m_impulseRangeData.Count == 5)
                     {
                         // The point-line series joins points in append order, so the order of
                         // zone indices below decides which zones are linked. A repeated point
                         // adds a zero-length step. The same index is used for both the impulse
                         // series and rangeData.
                         m_pointLineData.SeriesName = "LineSeries";
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[1], m_impulseRangeData.YValues[1], m_impulseRangeData.ZValues[1], new PointMetadata3D(rangeColour(rangeData[1].trueRange_cm), 1, false, null));
                         //top left
                         m_pointLineData.Append(m_impulseRangeData.XValues[0], m_impulseRangeData.YValues[0], m_impulseRangeData.ZValues[0], new PointMetadata3D(rangeColour(rangeData[0].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[0], m_impulseRangeData.YValues[0], m_impulseRangeData.ZValues[0], new PointMetadata3D(rangeColour(rangeData[0].trueRange_cm), 1, false, null));
                         //bottom left
                         m_pointLineData.Append(m_impulseRangeData.XValues[2], m_impulseRangeData.YValues[2], m_impulseRangeData.ZValues[2], new PointMetadata3D(rangeColour(rangeData[2].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[2], m_impulseRangeData.YValues[2], m_impulseRangeData.ZValues[2], new PointMetadata3D(rangeColour(rangeData[2].trueRange_cm), 1, false, null));
                         //bottom right
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         //top right
                         m_pointLineData.Append(m_impulseRangeData.XValues[1], m_impulseRangeData.YValues[1], m_impulseRangeData.ZValues[1], new PointMetadata3D(rangeColour(rangeData[1].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[1], m_impulseRangeData.YValues[1], m_impulseRangeData.ZValues[1], new PointMetadata3D(rangeColour(rangeData[1].trueRange_cm), 1, false, null));
                         //top left
                         m_pointLineData.Append(m_impulseRangeData.XValues[3], m_impulseRangeData.YValues[3], m_impulseRangeData.ZValues[3], new PointMetadata3D(rangeColour(rangeData[3].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[3], m_impulseRangeData.YValues[3], m_impulseRangeData.ZValues[3], new PointMetadata3D(rangeColour(rangeData[3].trueRange_cm), 1, false, null));
                         //bottom left
                         m_pointLineData.Append(m_impulseRangeData.XValues[2], m_impulseRangeData.YValues[2], m_impulseRangeData.ZValues[2], new PointMetadata3D(rangeColour(rangeData[2].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[3], m_impulseRangeData.YValues[3], m_impulseRangeData.ZValues[3], new PointMetadata3D(rangeColour(rangeData[3].trueRange_cm), 1, false, null));
                         //bottom right
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         //centre
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         //top right
                         m_pointLineData.Append(m_impulseRangeData.XValues[0], m_impulseRangeData.YValues[0], m_impulseRangeData.ZValues[0], new PointMetadata3D(rangeColour(rangeData[0].trueRange_cm), 1, false, null));
                         OnPropertyChanged("PointLineData");
                     }
                     else
                     {
                     
                       clearLineDisplay();
                     }
                 }
                 else if (m_generalSettings.FlatSurfaceDetectMode.getVal() == SensorModel.FlatSurfaceDetector.Mode.FivePtDetectX)
                 {
                     // Same checks as FivePtDetect mode, followed by twelve points in a fixed zone
                     // order.
                     if (roiMode == RoiMode.RoiCustom && m_rangeSettings.RoiCount == 5 && m_impulseRangeData.Count == 5)
                     {
                         m_pointLineData.SeriesName = "LineSeries";
                         m_pointLineData.Append(m_impulseRangeData.XValues[0], m_impulseRangeData.YValues[0], m_impulseRangeData.ZValues[0], new PointMetadata3D(rangeColour(rangeData[0].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[2], m_impulseRangeData.YValues[2], m_impulseRangeData.ZValues[2], new PointMetadata3D(rangeColour(rangeData[2].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[2], m_impulseRangeData.YValues[2], m_impulseRangeData.ZValues[2], new PointMetadata3D(rangeColour(rangeData[2].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[0], m_impulseRangeData.YValues[0], m_impulseRangeData.ZValues[0], new PointMetadata3D(rangeColour(rangeData[0].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[3], m_impulseRangeData.YValues[3], m_impulseRangeData.ZValues[3], new PointMetadata3D(rangeColour(rangeData[3].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[4], m_impulseRangeData.YValues[4], m_impulseRangeData.ZValues[4], new PointMetadata3D(rangeColour(rangeData[4].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[1], m_impulseRangeData.YValues[1], m_impulseRangeData.ZValues[1], new PointMetadata3D(rangeColour(rangeData[1].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[3], m_impulseRangeData.YValues[3], m_impulseRangeData.ZValues[3], new PointMetadata3D(rangeColour(rangeData[3].trueRange_cm), 1, false, null));
                         m_pointLineData.Append(m_impulseRangeData.XValues[1], m_impulseRangeData.YValues[1], m_impulseRangeData.ZValues[1], new PointMetadata3D(rangeColour(rangeData[1].trueRange_cm), 1, false, null));
                         OnPropertyChanged("PointLineData");
                     }
                     else
                     {

                         clearLineDisplay();
                     }
                 }
                 else if (m_generalSettings.FlatSurfaceDetectMode.getVal() == SensorModel.FlatSurfaceDetector.Mode.NinePtDetect)
                 {
                     // Nine-point lines need exactly nine ROIs and nine plotted points, because
                     // the interpolation indices run 0..8.
                     if (roiMode == RoiMode.RoiCustom && m_rangeSettings.RoiCount == 9 && m_impulseRangeData.Count == 9)
                     {
                         m_pointLineData.SeriesName = "LineSeries";
                         for (int line = 0; line < m_ninePtinterpolationLines.Count; line++)
                         {
                             int left = m_ninePtinterpolationLines[line].Left;
                             int centre = m_ninePtinterpolationLines[line].Centre;
                             int right = m_ninePtinterpolationLines[line].Right;
                             // Each line adds left, centre, centre, right: four points per line
                             // and 24 for the six lines, all in one series.
                             m_pointLineData.Append(m_impulseRangeData.XValues[left], m_impulseRangeData.YValues[left], m_impulseRangeData.ZValues[left], new PointMetadata3D(rangeColour(rangeData[left].trueRange_cm), 1, false, null));
                             m_pointLineData.Append(m_impulseRangeData.XValues[centre], m_impulseRangeData.YValues[centre], m_impulseRangeData.ZValues[centre], new PointMetadata3D(rangeColour(rangeData[centre].trueRange_cm), 1, false, null));
                             m_pointLineData.Append(m_impulseRangeData.XValues[centre], m_impulseRangeData.YValues[centre], m_impulseRangeData.ZValues[centre], new PointMetadata3D(rangeColour(rangeData[centre].trueRange_cm), 1, false, null));
                             m_pointLineData.Append(m_impulseRangeData.XValues[right], m_impulseRangeData.YValues[right], m_impulseRangeData.ZValues[right], new PointMetadata3D(rangeColour(rangeData[right].trueRange_cm), 1, false, null));
                         }
                         OnPropertyChanged("PointLineData");
                     }
                     else
                     {

                         clearLineDisplay();
                     }
                 }
                 else if (PointLineSeries3D.DataSeries.SeriesName == null)
                 {
                     clearLineDisplay();
                 }
            }
            catch(Exception ex)
            {
                // Any failure is reported here and the rest of this frame's updates are skipped.
                // This includes a short rangeData list or an index outside the plotted points.
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + ex.Message);
            }
            
        }

        private void clearDisplay()
        {
            m_impulseRangeData = new XyzDataSeries3D<double>();
            m_pointLineData = new XyzDataSeries3D<double>();
            OnPropertyChanged("ImpulseRangeData");
            OnPropertyChanged("PointLineData");
        }

        private void clearLineDisplay()
        {
            m_pointLineData = new XyzDataSeries3D<double>();
            OnPropertyChanged("PointLineData");
        }

        private Color rangeColour(float range_cm)
        {
            Color colour = Colors.Blue;
            // 10 cm, the upper limit of the red band.
            float red = cMmPerCm * 1;
            float orange1 = 20;
            float orange2 = 30;
            float orange3 = 40;
            float yellow1 = 50;
            float yellow2 = 60;
            float green1 = 70;
            float green2 = 100;
            float cyan1 = 130;
            float cyan2 = 160;
            float cyan3 = 200;
         
             // Bands are tested in ascending order, so each limit is an exclusive upper bound: 85
             // cm falls between green1 and green2 and gets (0, 255, 255). Negative ranges are red.
             // From 200 cm up, and for NaN because every comparison fails, the default Blue is
             // kept, which matches the 160..200 band.
             if (range_cm < red)
            {
                colour = Color.FromArgb((byte)255, (byte)255, (byte)0, (byte)0);
            }
             else if (range_cm < orange1)
             {
                 colour = Color.FromArgb((byte)255, (byte)255, (byte)128, (byte)0);
             }
             else if (range_cm < orange2)
             {
                 colour = Color.FromArgb((byte)255, (byte)255, (byte)153, (byte)0);
             }
             else if (range_cm < orange3)
             {
                 colour = Color.FromArgb((byte)255, (byte)255, (byte)216, (byte)0);
             }
             else if (range_cm < yellow1)
             {
                 colour = Color.FromArgb((byte)255, (byte)255, (byte)255, (byte)0);
             }
             else if (range_cm < yellow2)
             {
                 colour = Color.FromArgb((byte)255, (byte)128, (byte)255, (byte)0);
             }
             else if (range_cm < green1)
             {
                 colour = Color.FromArgb((byte)255, (byte)0, (byte)255, (byte)0);
             }
             else if (range_cm < green2)
             {
                 colour = Color.FromArgb((byte)255, (byte)0, (byte)255, (byte)255);
             }

             else if (range_cm < cyan1)
             {
                 colour = Color.FromArgb((byte)255, (byte)0, (byte)200, (byte)255);
             }
             else if (range_cm < cyan2)
             {
                 colour = Color.FromArgb((byte)255, (byte)0, (byte)128, (byte)255);
             }
             else if (range_cm < cyan3)
            {
                colour = Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)255);
            }
            return colour;

        }

        private void updateRoi()
        {
            RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
            float rows = 2;
            int totalSize = 4; // 2 x 2
            bool updateRoiGrid = false;
            try
            {
                if (roiMode == RoiMode.Roi3x3 || NinePointFlatSurfaceDetect)
                {
                    rows = 3;
                    totalSize = 9;
                }
                else if (roiMode == RoiMode.Roi4x4)
                {
                    rows = 4;
                    totalSize = 16; 
                }

                checkYAxis();
                SciChart.InvalidateElement();

                
                // Grids of 2, 3 or 4 rows give a spacing of 8, 5.33 or 4 over the 16-wide plot.
                float majorDelta = 16 / (rows);
                if (roiMode == RoiMode.RoiCustom || roiMode == RoiMode.Roi10x10)
                {
                       // newRoiList is evaluated first, so its stored count is refreshed on every
                       // pass, even when the custom flag alone would force a rebuild.
                       if (newRoiList() == true || m_customRoi == false)
                       {
                           totalSize = m_rangeSettings.RoiList.Count;
                           // The row count is truncated here: five ROIs give 2 and nine
                           // give 3. It feeds the corner label ids for Roi10x10 mode.
                           rows = (int)Math.Sqrt(totalSize);

                           // Custom grids are drawn from the ROI rectangles, so the axis keeps a
                           // fixed spacing of 8 instead of 16 / rows.
                           majorDelta = 8;
                           m_oldRoiList = new List<VL53L1_ROI>(m_rangeSettings.RoiList);
                           m_customRoi = true;
                           updateRoiGrid = true;
                        }
                }
               
                else if ((SciChart.XAxis.MajorDelta).CompareTo((double)majorDelta) != 0 || m_customRoi == true)
                {
                    updateRoiGrid = true;
                    m_customRoi = false;
                }
                
                if (updateRoiGrid == true)
                {
                    NumericAxis3D xAxis = new NumericAxis3D();
                    xAxis.Style = FindResource("AxisStyle") as Style;
                    xAxis.VisibleRange = new DoubleRange(0, cXZPlotOffset * 2);
                    xAxis.MajorDelta = (double)majorDelta;
                    xAxis.AutoTicks = false;
                    xAxis.DrawMinorTicks = false;
                    xAxis.DrawMajorTicks = false;
                    xAxis.DrawMinorGridLines = false;
                    xAxis.DrawMajorGridLines = true;
                    xAxis.IsStaticAxis = true;
                    xAxis.TickTextBrush = Brushes.LightYellow;
                    // X and Z share one axis object, so both get the same 0..16 range and spacing.
                    // The square grid and the bar positions depend on that.
                    SciChart.XAxis = xAxis;
                    SciChart.ZAxis = xAxis;
                    
                    SciChart.InvalidateElement();
                    
                    // This takes every cube and text entity in the scene, not only the ones this
                    // control added.
                    var cubesToRemove = SciChart.Viewport3D.RootEntity.Children.OfType<CubeGeometry>();
                    // ToList takes a snapshot first. Removing children while enumerating the live
                    // OfType query would modify the collection being enumerated.
                    foreach (var cube in cubesToRemove.ToList())
                    {
                        SciChart.Viewport3D.RootEntity.Children.Remove(cube);
                    }
                    var textToRemove = SciChart.Viewport3D.RootEntity.Children.OfType<TextSceneEntity>();
                    foreach (var text in textToRemove.ToList())
                    {
                        SciChart.Viewport3D.RootEntity.Children.Remove(text);
                    }
                    SciChart.InvalidateElement();
                    if (roiMode == RoiMode.RoiCustom || roiMode == RoiMode.Roi10x10)
                    {
                        generateRoiGrid(m_rangeSettings.RoiList, cXZPlotOffset * 2);
                    }
                    else
                    {
                        generateRoiGrid((int)rows, cXZPlotOffset * 2);
                    }

                    if (totalSize > 0)
                    {

                        int fontSize = 12;
                        m_roiAnnotationData = new List<RoiAnnotation>();
                        if ((m_rangeSettings.RoiMode.getVal() != RoiMode.RoiCustom))
                        {

                            // Corner labels follow the reversed zone order of getRoiCoords. Zone 0
                            // sits at high X and Z, so its label goes at (8, 7) and the last
                            // zone's label at (-10, -8). Positions are axis values shifted by
                            // cXZPlotOffset.
                            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = 8, Y_Coord = 0, Z_Coord = 7, RoiId = 0 });
                            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = 8, Y_Coord = 0, Z_Coord = -8, RoiId = 1 });
                            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = -10, Y_Coord = 0, Z_Coord = 7, RoiId = 2 });
                            m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = -10, Y_Coord = 0, Z_Coord = -8, RoiId = 3 });

                            ////////UPDATE ANNOTATION ROI IDS
                            m_roiAnnotationData[0].RoiId = 0;
                            // Ids of the four corner zones for r rows are 0, r*(r-1), r-1 and
                            // r*r-1. For r = 3 these are 0, 6, 2 and 8.
                            m_roiAnnotationData[1].RoiId = (int)rows * ((int)rows - 1);
                            m_roiAnnotationData[2].RoiId = (int)rows - 1;
                            m_roiAnnotationData[3].RoiId = totalSize - 1;



                        }

                        else
                        {


                            float xPos = 0, zPos = 0;
                            // totalSize is RoiList.Count, set when the custom grid was rebuilt.
                            // Each ROI gets one label at its centre, in a smaller font.
                            for (int i = 0; i < totalSize; i++)
                            {
                                calculateXZVals(m_rangeSettings.RoiList[i], out xPos, out zPos);
                                m_roiAnnotationData.Add(new RoiAnnotation() { X_Coord = xPos - cXZPlotOffset, Y_Coord = 0, Z_Coord = zPos - cXZPlotOffset, RoiId = i });
                            }

                            fontSize = 8;

                        }
                        
                       
                        for (int i = 0; i < m_roiAnnotationData.Count; i++)
                        {

                            var roiAnnotationText = new TextSceneEntity(string.Format("ROI_{0}", m_roiAnnotationData[i].RoiId), Colors.Orange,
                                new Vector3((float)SciChart.XAxis.GetCoordinate(m_roiAnnotationData[i].X_Coord), (float)SciChart.YAxis.GetCoordinate(m_roiAnnotationData[i].Y_Coord), (float)SciChart.ZAxis.GetCoordinate(m_roiAnnotationData[i].Z_Coord)), 
                                TextDisplayMode.FacingCameraAlways, fontSize, "Arial")
                             {
                                 EntityId = (uint)(i + 1)
                             };
                            SciChart.Viewport3D.RootEntity.Children.Add(roiAnnotationText);
                        }
                    }
                }

            }

            catch (Exception)
            {
            }
            
            
        }

        private void checkYAxis()
        {
            bool updateYAxis = false;

            double max = m_generalSettings.Range3dDisplayMax.getVal();
            // The axis is reassigned only when the configured maximum changes, so the per-frame
            // calls leave it alone.
            if ((SciChart.YAxis).VisibleRange.Max.CompareTo(max) != 0)
            {
                updateYAxis = true;
            }
            if (updateYAxis == true)
            {
                m_yAxisRange = new DoubleRange(0, max);
                SciChart.YAxis.VisibleRange = m_yAxisRange;
            }
            
        }

        private bool newRoiList()
        {
            bool returnVal = false;
            // A change in count alone marks the list as new. m_oldRoiCount is updated here, but
            // m_oldRoiList is replaced only by updateRoi.
            if (m_oldRoiCount != m_rangeSettings.RoiList.Count)
            {
                returnVal = true;
                m_oldRoiCount = m_rangeSettings.RoiList.Count;
            }
            else
            {
                // With equal counts, rectangles are compared index by index against m_oldRoiList,
                // which must hold at least as many entries.
                for (int i = 0; i < m_rangeSettings.RoiList.Count && returnVal == false; i++)
                {
                    if (m_rangeSettings.RoiList[i].right != m_oldRoiList[i].right ||
                        m_rangeSettings.RoiList[i].left != m_oldRoiList[i].left ||
                        m_rangeSettings.RoiList[i].bottom != m_oldRoiList[i].bottom ||
                        m_rangeSettings.RoiList[i].top != m_oldRoiList[i].top)
                    {
                        returnVal = true;
                    }
                }
            }
            return returnVal;
        }

        #region ROI Grid Display
        private void drawRoi(float left, float right, float top, float bottom, Color color, float offset)
        {
            // Every edge is shifted down by offset (8 for the 16-wide area) before mapping through
            // the axes. The ROI labels use the same shift (xPos - 8).
            float leftCoord = (float)SciChart.XAxis.GetCoordinate(left - offset);
            float rightCoord = (float)SciChart.XAxis.GetCoordinate(right - offset);
            float topCoord = (float)SciChart.ZAxis.GetCoordinate(top - offset);
            float bottomCoord = (float)SciChart.ZAxis.GetCoordinate(bottom - offset);
            float zeroCoord = (float)SciChart.YAxis.GetCoordinate(0f);
            // Y runs from world 0 to the coordinate of axis value 0.
            CubeGeometry g = new CubeGeometry(new Vector3(leftCoord, 0.0f, bottomCoord), new Vector3(rightCoord, zeroCoord, topCoord), color);
           
          SciChart.Viewport3D.RootEntity.Children.Add(g);
        }
        private void generateRoiGrid(int rows, float area)
        {
            // Cell width is area / rows, for example 16 / 3 = 5.33. Colours are picked by cell
            // index i * rows + j.
            float roiSize = area / rows;
            float left = 0, right = 0, top = 0, bottom = 0;
     
            int i, j;

            for (i = 0; i < rows; i++)
            {
                bottom = roiSize * i;
                top = bottom + roiSize;
                for (j = 0; j < rows; j++)
                {
                    left = roiSize * j;
                    right = left + roiSize;
                        drawRoi(left, right, top, bottom,  m_colourGenerator.getRandomColour((i * rows) + j), area/2);

                }
            }
        }
        private void generateRoiGrid(List<VL53L1_ROI> roiList, float area)
        {
            int index = 0;
            Color colour = Colors.Crimson;
            float zero_x = (float) 16.0;
            float zero_z = (float)16.0; 
            foreach (var roi in roiList)
            {
                colour =  m_colourGenerator.getRandomColour(index++);
                    // Uses the same mirroring as calculateXZVals. The cell spans 16 - right - 1 to
                    // 16 - left, so left = 0 and right = 7 covers 8..16 on X, and the bars for
                    // that ROI fall inside it.
                    drawRoi(zero_x - roi.right - 1, zero_x - roi.left, zero_z - roi.bottom, zero_z - roi.top - 1, colour, area / 2);

            }
        }


        private void calculateXZVals(RoiMode roiMode, uint roiId, uint objectId, float roiSize, out float xPos, out float zPos)
        {
            float objectOffsetX = roiSize / 4;
            float objectOffsetZ = roiSize / 4;
            // Objects 0..3 take the four quadrants of the cell: 0 at (1/4, 1/4), 1 at (3/4, 3/4),
            // 2 at (1/4, 3/4) and 3 at (3/4, 1/4). Any other id keeps the object 0 position. With
            // roiSize 8, object 1 sits 6 units in on both axes.
            if (objectId == 1)
            {
                objectOffsetX = roiSize - (roiSize / 4);
                objectOffsetZ = roiSize - (roiSize / 4);
            }
            else if (objectId == 2)
            {
                objectOffsetX = roiSize / 4;
                objectOffsetZ = roiSize - (roiSize / 4);
            }
            else if (objectId == 3)
            {
                objectOffsetX = roiSize - (roiSize / 4);
                objectOffsetZ = roiSize / 4;
            }
            getRoiCoords(roiMode, roiId, roiSize, out xPos, out zPos);
            xPos = xPos + objectOffsetX;
            zPos = zPos + objectOffsetZ;
        }

        private void calculateXZVals(VL53L1_ROI roi, uint objectId, out float xPos, out float zPos)
        {
            float zero_x = (float)16.0;
            float zero_z = (float)16.0;
           
            float roiSize_x = (float)(roi.right - roi.left + 1);
            float roiSize_z = (float)(roi.top - roi.bottom + 1); 
            float objectOffsetX = roiSize_x / 4;
            float objectOffsetZ = roiSize_z / 4;
            // Same quadrant layout as the grid overload, scaled separately by the ROI width and
            // height.
            if (objectId == 1)
            {
                objectOffsetX = roiSize_x - (roiSize_x / 4);
                objectOffsetZ = roiSize_z - (roiSize_z / 4);
            }
            else if (objectId == 2)
            {
                objectOffsetX = roiSize_x / 4;
                objectOffsetZ = roiSize_z - (roiSize_z / 4);
            }
            else if (objectId == 3)
            {
                objectOffsetX = roiSize_x - (roiSize_x / 4);
                objectOffsetZ = roiSize_z / 4;
            }
            // ROI columns and rows are mirrored against 16, so a larger left or bottom moves the
            // point towards zero. This base is the low edge of the mirrored region. For left = 0
            // and right = 7 the width is 8 and the base is 8, so object 0 lands at 10 and object 1
            // at 14.
            xPos = zero_x - roi.left - roiSize_x;
            zPos = zero_z - roi.bottom - roiSize_z;
            xPos = xPos + objectOffsetX;
            zPos = zPos + objectOffsetZ;
        }

        private void calculateXZVals(RoiMode roiMode, uint roiId, float roiSize, out float xPos, out float zPos)
        {
            float roiOffsetX = roiSize / 2;
            float roiOffsetZ = roiSize / 2;
            getRoiCoords(roiMode, roiId, roiSize, out xPos, out zPos);
            xPos = xPos + roiOffsetX;
            zPos = zPos + roiOffsetZ;
        }


        private void calculateXZVals(VL53L1_ROI roi, out float xPos, out float zPos)
        {
            float zero_x = (float)16.0;
            float zero_z = (float)16.0;

            float roiSize_x = (float) (roi.right - roi.left + 1);
            float roiSize_z = (float)(roi.top - roi.bottom + 1); 
            // This is the centre of the mirrored region. For left = 0 and right = 3 the width is 4
            // and xPos = 16 - 0 - 2 = 14, the middle of the cell that generateRoiGrid draws from
            // 12 to 16. Widths count both edges, so top must not be below bottom.
            xPos = zero_x - roi.left - roiSize_x/2;
            zPos = zero_z - roi.bottom-roiSize_z/2;
          
        }
        private void getRoiCoords(RoiMode roiMode, uint roiId, float roiSize, out float xPos, out float zPos)
        {
            // Rows must match the layout that displayData used for roiSize, or points fall outside
            // their drawn cells. For RoiCustom and Roi10x10 modes the square root is truncated, so
            // five ROIs give 2 rows.
            uint rows = 2;
            if (roiMode == RoiMode.Roi3x3 || NinePointFlatSurfaceDetect)
            {
                rows = 3;
            }
            else if (roiMode == RoiMode.Roi4x4)
            {
                rows = 4;
            }
            else if (roiMode == RoiMode.RoiCustom || roiMode == RoiMode.Roi10x10)
            {
                rows = (uint)Math.Sqrt(m_rangeSettings.RoiCount);
                
            }
            // Zone ids count backwards from the last cell, so zone 0 lands at the highest row and
            // column. With rows = 2 and roiSize = 8: roiId 0 gives roiIdx 3, column 1, row 1,
            // corner (8, 8), while roiId 3 gives (0, 0). roiId is expected to be below rows *
            // rows.
            int roiIdx = (int)rows * (int)rows - 1 - (int)roiId;
            uint roiCol = (uint)roiIdx / rows;
            uint roiRow = (uint)roiIdx % rows;
            
            // The result is the low corner of the cell in the 0..16 plot space. Callers add a
            // centre or per-object offset.
            xPos = roiRow * roiSize;
            zPos = roiCol * roiSize;

        }

        #endregion
        private bool NinePointFlatSurfaceDetect
        {
            get
            {
                return m_rangeSettings.RoiMode.getVal() == RoiMode.RoiCustom && m_generalSettings.FlatSurfaceDetectMode.getVal() == SensorModel.FlatSurfaceDetector.Mode.NinePtDetect;
            }
        }
        #endregion 

        private static System.Reflection.Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
        {
            System.Reflection.Assembly MyAssembly = null;
            try
            {
                string directory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // The requested name is reduced to its simple name plus .dll and looked up next to
                // the executing assembly. For example, "SciChart.Charting3D, Version=..." becomes
                // SciChart.Charting3D.dll.
                string assemblyPath = System.IO.Path.Combine(directory, new System.Reflection.AssemblyName(args.Name).Name + ".dll");
                
                if (System.IO.File.Exists(assemblyPath))
                {
                    MyAssembly = System.Reflection.Assembly.LoadFrom(assemblyPath);
                }
            }
            catch (Exception)
            {
            }
            // Null leaves resolution to fail as usual, both when the file is absent and when
            // loading throws.
            return MyAssembly;
        }
       
       private void PointMarkerCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing until the series and both sliders exist.
            if (ImpulseSeries3D != null && OpacitySlider != null && SizeSlider != null)
            {
                // Each combo item is a marker Type created through its parameterless constructor,
                // so only BasePointMarker3D types that have one belong in the list.
                ImpulseSeries3D.PointMarker = (BasePointMarker3D)Activator.CreateInstance((System.Type)((ComboBox)sender).SelectedItem);
                // The new marker takes the series stroke and the current slider values, so
                // changing shape keeps the look.
                ImpulseSeries3D.PointMarker.Fill = ImpulseSeries3D.Stroke;
                ImpulseSeries3D.PointMarker.Size = (float)SizeSlider.Value;
                ImpulseSeries3D.PointMarker.Opacity = OpacitySlider.Value;
            }
        }

        private void SizeSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider values set in XAML can raise this during InitializeComponent, before the
            // chart series or its marker exists.
            if (ImpulseSeries3D != null && (ImpulseSeries3D.PointMarker != null))
            {
                ImpulseSeries3D.PointMarker.Size = (float)((Slider)sender).Value;
            }
        }

        private void OpacitySlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ImpulseSeries3D != null && (ImpulseSeries3D.PointMarker != null))
            {
                ImpulseSeries3D.PointMarker.Opacity = ((Slider)sender).Value;
            }
        }




    }
}
