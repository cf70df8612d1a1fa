/*
 * Draws each multi-zone ranging frame as a SciChart 3D surface whose cell heights are measured
 * distances, with a yellow polyline linking the measured cells. displayData picks a square mesh
 * side from the ROI mode and maps each accepted result's ROI to a mesh cell through a
 * calculateXZVals overload. It writes the range there, builds the line series, then fills the
 * cells between measurements by averaging. XAML reads the mesh and line series through
 * SurfaceMeshData and PointLineData, and their setters do nothing, so after a field is swapped for
 * a new object the matching PropertyChanged must be raised, as displayData and clearDisplay do.
 * The constructor takes settings from the SensorSystem singleton only outside the designer, so the
 * members that read m_rangeSettings or m_generalSettings expect a runtime instance.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using SciChart.Charting;
using SciChart.Charting3D;
using SciChart.Charting3D.Model;
using SciChart.Charting3D.RenderableSeries;

using SensorModel;
using Utilities;
using API;

namespace SciChartUtilities
{
    public partial class MeshZoneDisplayUserControl : UserControl, INotifyPropertyChanged
    {
        #region Public Events

        /// <summary>
        /// Bubbling routed events registered under these names with RoutedEventHandler, so a parent
        /// element can handle them as they bubble up from this control.
        /// </summary>
        public static readonly RoutedEvent RangeConfigClickEvent = EventManager.RegisterRoutedEvent("RangeConfigClickEvent",RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeshZoneDisplayUserControl));
        public static readonly RoutedEvent SPADAdjustmentClickEvent = EventManager.RegisterRoutedEvent("SPADAdjustmentClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeshZoneDisplayUserControl));
        public static readonly RoutedEvent ClearFilterClickEvent = EventManager.RegisterRoutedEvent("ClearFilterClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeshZoneDisplayUserControl));
        public static readonly RoutedEvent ContinualRangingEvent = EventManager.RegisterRoutedEvent("ContinualRangingEvent",RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeshZoneDisplayUserControl));
        public static readonly RoutedEvent ThresholdingEvent = EventManager.RegisterRoutedEvent("ThresholdingEvent",RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeshZoneDisplayUserControl));

        #endregion // Public Events

        #region Private Fields

        public delegate void NextPrimeDelegate();
        
        public event PropertyChangedEventHandler PropertyChanged; // Handler
        
        // Simple constant defines spacing between data points
        private const double cAxisIncrement = 1.0;
        // ROI array dimensions for different ROI mode configurations
        private const int cAxisSizeSpads = 16;

        private const double cMaxRange = 300; // Default Y axis Range, now passed via m_generalSettings.Range3dDisplayMax

        private API.RangeData m_rangeData = new API.RangeData();

        private SensorSystem m_sensorSystem;
        private DebugLog m_debugLog;
        private GeneralSettings m_generalSettings;
        private RangeSettings m_rangeSettings;
        private UniformGridDataSeries3D<double> m_meshDataSeries;
        /// <summary>
        /// Replaced by a new series on every drawPointConnections and clearDisplay call, never
        /// edited in place.
        /// </summary>
        private XyzDataSeries3D<double> m_pointLineDataSeries = new XyzDataSeries3D<double>();
        /// <summary>
        /// Starts at 0..cMaxRange and is replaced by checkYAxis once Range3dDisplayMax differs from
        /// the axis maximum.
        /// </summary>
        private SciChart.Data.Model.DoubleRange m_yAxisRange = new SciChart.Data.Model.DoubleRange(0, cMaxRange);
        private bool m_ranging;

        #endregion // Private Fields

        #region Constructors

        public MeshZoneDisplayUserControl()
        {
            // IsInDesignerMode is true in the designer, where the singletons are not fetched and
            // the settings fields stay null.
            if (!IsInDesignerMode)
            {
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utilities.Utility.methodName());
                m_rangeSettings = m_sensorSystem.rangeSettings();
                m_generalSettings = m_sensorSystem.generalSettings();       // User settings
            }

            // InitializeComponent assigns the named XAML elements, so SurfaceMesh3D can only be
            // configured after this call.
            InitializeComponent();
			SurfaceMesh3D.MeshPaletteMode = MeshPaletteMode.HeightMapSolidCells;

            // Raised so the binding reads the initial 0..300 range from m_yAxisRange.
            OnPropertyChanged("YAxisRange");
            // Bindings in the XAML resolve against this control's own properties, such as
            // SurfaceMeshData, PointLineData and YAxisRange.
            this.DataContext = this; // To support binding Opacity
        }

        public bool ApplicationOnline
        {
            get 
            {
                // Reports false in the designer, where m_sensorSystem is null, and otherwise the
                // negation of Offline. The setter discards values.
                bool online = false;
                if(m_sensorSystem != null)
                {
                    online = !m_sensorSystem.Offline;
                }
                return online;
            }
            set { }
        }

        public bool Ranging { get { return m_ranging; } set { m_ranging = value; } }

		public void loaded(object sender, RoutedEventArgs e)
        {
            if (!IsInDesignerMode)
            {
				// Not run in the designer, because refreshDisplay reads m_generalSettings through
				// checkYAxis.
				refreshDisplay();
            }

        }
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void refreshXZAxes() { }

        public void start()
        {
            updateRoi();
        }

        public void resume()
        {
        }

        public void stop()
        {
            clearDisplay();
        }

        public void reset()
        {
        }

        public void refreshDisplay()
        {
            // Makes bindings re-read ApplicationOnline and AxisMajorDelta, whose getters compute
            // their values from the current settings, then brings the Y axis maximum into line
            // with Range3dDisplayMax.
            OnPropertyChanged("ApplicationOnline");
			OnPropertyChanged("AxisMajorDelta");
			checkYAxis();
            updateRoi();
        }

        /// <summary>
        /// Exposes refresh as a handler value that can be bound or attached elsewhere. The setter
        /// ignores its value.
        /// </summary>
        public System.Windows.RoutedEventHandler RefreshHandler { get { return refresh; } set { } }

        public void refresh(object sender, RoutedEventArgs e)
        {
            // Redraws only when the 3D display setting is MeshGrid3D, and otherwise ignores the
            // event.
            if (m_rangeSettings.Opm3Display.getVal() == VL53L1_DeviceParameters.Mode3Display.MeshGrid3D)
            {
                refreshDisplay();
            }
        }

        public void suspendUpdates()
        {
        }

        /// <summary>
        /// Expects rangeData indexed by result, with at least TotalMzObjects entries, and reads it
        /// without changing the list.
        /// </summary>
        public void displayData(ref List<RangeData> rangeData)
        {
            VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
            
            float roiSize = 8.0f;	// This needs to be modified because of SPAD configuration

            float xAxisSize = 5.0f;

            // The loop reads indices 0, step, 2·step and so on below TotalMzObjects, where step is
            // ObjectsPerMzRoi. For example, 16 with a step of 4 reads entries 0, 4, 8 and 12, one
            // per ROI.
            uint totalObjectsInRoiList = (uint)m_rangeSettings.TotalMzObjects;
            uint maxNumbObjectsPerRoi = (uint)m_rangeSettings.ObjectsPerRoi;
            int distBetweenRois = m_rangeSettings.ObjectsPerMzRoi;

            try
            {
                // The side length is 2 * zones-per-side + 1: Roi2x2 2 gives 5 (the default),
                // Roi3x3 3 gives 7, and Roi4x4 4 gives 9. RoiCustom and Roi10x10 use 17 to
                // cover SPAD positions 0..16.
                if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3)
                {
                    xAxisSize = 7.0f;
                }
                else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4)
                {
                    xAxisSize = 9.0f;
                }
                else if ((roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom) || (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10))
                {
                    xAxisSize = 17.0f;
                }
                
                // The mesh is rebuilt only when the side changes. The float side is a whole
                // number, so it compares exactly against XSize and ZSize.
                if ((m_meshDataSeries == null) || (m_meshDataSeries.XSize != xAxisSize) || (m_meshDataSeries.ZSize != xAxisSize))
                {
                    // Step is 16/(side-1), so the last index lands on 16 and the mesh spans
                    // AxisRange: side 5 gives 4 (4·4=16), side 9 gives 2 and side 17 gives 1.
                    m_meshDataSeries = new UniformGridDataSeries3D<double>((int)xAxisSize, (int)xAxisSize) { StepX = cAxisSizeSpads / (xAxisSize - 1.0), StepZ = cAxisSizeSpads / (xAxisSize - 1.0), SeriesName = "Uniform Surface Mesh" };
                }

                // Emptied every frame, so only this frame's results are written.
                // drawInterpolatedPoints later treats a cell that still reads 0 as unfilled.
                m_meshDataSeries.Clear();

                // Checked per frame so that a changed Range3dDisplayMax takes effect without a
                // refreshDisplay call.
                checkYAxis();

                for (int distVal = 0; distVal < totalObjectsInRoiList; distVal += distBetweenRois)
                {
                    // Only results with status 0, a trueRange_cm below 1000 and a non-NaN range
                    // are plotted. A rejected result leaves its cell unwritten for this frame.
                    if (rangeData[distVal].status == 0 && rangeData[distVal].trueRange_cm < 1000 && !Single.IsNaN(rangeData[distVal].trueRange_cm))
                    {
                        uint objectId = rangeData[distVal].objectId % maxNumbObjectsPerRoi;
                        
                        float xPosition = 0;
                        float zPosition = 0;

                        // using roiId instead of index - if it is the first ROI, then the ROI ID is 0 & 7, and the index would not account for the second ROI
                        if (((roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom) || (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10)) && (rangeData[distVal].roiId < m_rangeSettings.RoiList.Count))
                        {
                            // For RoiCustom and Roi10x10 the cell comes from the ROI rectangle in
                            // RoiList. A roiId at or past the list's end falls to the grid formula
                            // below.
                            calculateXZVals(m_rangeSettings.RoiList[(int)rangeData[distVal].roiId], ref xPosition, ref zPosition);
                        }
                        else
                        {
							// Gives odd whole indices, 2·cell+1, for the 2x2, 3x3 and 4x4 grids.
							// roiSize is passed but not used by this overload.
							calculateXZVals(roiMode, rangeData[distVal].roiId, roiSize, ref xPosition, ref zPosition);
						}

                        // The height is the instantaneous trueRange_cm, or trueRangeMean when
                        // RangeFilterSamples.OverrideDflt is set.
                        float yDist = rangeData[distVal].trueRange_cm;
						if (m_generalSettings.RangeFilterSamples.OverrideDflt)
						{
							yDist = rangeData[distVal].trueRangeMean;
						}
                        // The rectangle path can yield halves, and Math.Round rounds half to even.
                        // For example, left 4 and right 6 give x 11.5, which becomes 12. An index
                        // outside the mesh throws and is caught below.
                        m_meshDataSeries[(int)Math.Round(xPosition), (int)Math.Round(zPosition)] = yDist;
                    }
                }

                // The lines read only cells whose two indices are both odd, and interpolation
                // never writes those cells, so the lines show measured values only.
                drawPointConnections(roiMode, m_meshDataSeries);

                drawInterpolatedPoints(roiMode, ref m_meshDataSeries);

                // Raised only after both series are complete. The line series is a new object each
                // call, so without this the chart would keep the old one.
                OnPropertyChanged("SurfaceMeshData");
                OnPropertyChanged("PointLineData");
            }
            catch (Exception e)
            {
                // Any exception, such as an index past rangeData or the mesh, shows a message box
                // with the method name and text. The property changes for this frame are then not
                // raised.
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + e.Message);
            }
        }

        private void checkYAxis()
        {
            double range3dDisplayMax = m_generalSettings.Range3dDisplayMax.getVal();
            // The range is replaced only when the maximum differs, so an unchanged setting does
            // not reset the axis on every frame. The minimum is fixed at 0.
            if (SciChart.YAxis.VisibleRange.Max.CompareTo(range3dDisplayMax) != 0)
            {
                m_yAxisRange = new SciChart.Data.Model.DoubleRange(0, range3dDisplayMax);
                SciChart.YAxis.VisibleRange = m_yAxisRange;
            }
        }

        private void drawPointConnections(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode, UniformGridDataSeries3D<double> meshDataSeries)
        {
            Color lineColour = Colors.Yellow;

            m_pointLineDataSeries = new XyzDataSeries3D<double>();
            m_pointLineDataSeries.SeriesName = "LineSeries";

            // RoiCustom and Roi10x10 match no branch and get an empty line series. The series
            // is a new object on every call, so PointLineData must be raised afterwards for the
            // binding to pick it up.
            if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2)
            {
                // Each point is (x, height, z). x is the mesh's second index times 16/(size-1),
                // and z is the first index times the same factor, which places the lines on the
                // 0..16 AxisRange. Roi2x2 has size 5, so the factor is 4: index 1 gives 4 and
                // index 3 gives 12. The fifth point repeats the first to close the square.
                m_pointLineDataSeries.Append(4, meshDataSeries[1, 1], 4, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(12, meshDataSeries[1, 3], 4, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(12, meshDataSeries[3, 3], 12, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(4, meshDataSeries[3, 1], 12, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(4, meshDataSeries[1, 1], 4, new PointMetadata3D(lineColour));
            }
            else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3)
            {
                // Roi3x3 has size 7, so the factor is 16/6 and indices 1, 3, 5 give 2.67, 8 and
                // 13.33. The points snake along the rows and then back along the columns, so one
                // polyline draws the whole grid, repeating cells where it turns.
                m_pointLineDataSeries.Append(2.67, meshDataSeries[1, 1], 2.67, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(8, meshDataSeries[1, 3], 2.67, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(13.33, meshDataSeries[1, 5], 2.67, new PointMetadata3D(lineColour));

                // The second row runs from high x back to low x, so the polyline continues from
                // 13.33 without jumping across the grid.
                m_pointLineDataSeries.Append(13.33, meshDataSeries[3, 5], 8d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(8, meshDataSeries[3, 3], 8d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2.67, meshDataSeries[3, 1], 8d, new PointMetadata3D(lineColour));

                m_pointLineDataSeries.Append(2.67, meshDataSeries[5, 1], 13.33, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(8, meshDataSeries[5, 3], 13.33, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(13.33, meshDataSeries[5, 5], 13.33, new PointMetadata3D(lineColour));
                // From here the points retrace the grid by columns, which adds the vertical links
                // between rows.
                m_pointLineDataSeries.Append(13.33, meshDataSeries[3, 5], 8d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(13.33, meshDataSeries[1, 5], 2.67, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(8, meshDataSeries[1, 3], 2.67, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(8, meshDataSeries[3, 3], 8d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(8, meshDataSeries[5, 3], 13.33, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2.67, meshDataSeries[5, 1], 13.33, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2.67, meshDataSeries[3, 1], 8d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2.67, meshDataSeries[1, 1], 2.67, new PointMetadata3D(lineColour));
            }
            else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4)
            {
                // Roi4x4 has size 9, so the factor is 2 and indices 1, 3, 5, 7 give 2, 6, 10 and
                // 14. The rows are traced first, then the columns in a snake.
                m_pointLineDataSeries.Append(2, meshDataSeries[1, 1], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[1, 3], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[1, 5], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(14, meshDataSeries[1, 7], 2d, new PointMetadata3D(lineColour));

                // Rows alternate direction, 2→14 then 14→2, so consecutive points stay adjacent.
                m_pointLineDataSeries.Append(14, meshDataSeries[3, 7], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[3, 5], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[3, 3], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2, meshDataSeries[3, 1], 6d, new PointMetadata3D(lineColour));

                m_pointLineDataSeries.Append(2, meshDataSeries[5, 1], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[5, 3], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[5, 5], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(14, meshDataSeries[5, 7], 10d, new PointMetadata3D(lineColour));

                m_pointLineDataSeries.Append(14, meshDataSeries[7, 7], 14d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[7, 5], 14d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[7, 3], 14d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2, meshDataSeries[7, 1], 14d, new PointMetadata3D(lineColour));

                // The column pass starts at the corner where the row pass ended, index [7,1].
                m_pointLineDataSeries.Append(2, meshDataSeries[7, 1], 14d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2, meshDataSeries[5, 1], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2, meshDataSeries[3, 1], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(2, meshDataSeries[1, 1], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[1, 3], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[3, 3], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[5, 3], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(6, meshDataSeries[7, 3], 14d, new PointMetadata3D(lineColour));

                m_pointLineDataSeries.Append(10, meshDataSeries[7, 5], 14d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[5, 5], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[3, 5], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(10, meshDataSeries[1, 5], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(14, meshDataSeries[1, 7], 2d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(14, meshDataSeries[3, 7], 6d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(14, meshDataSeries[5, 7], 10d, new PointMetadata3D(lineColour));
                m_pointLineDataSeries.Append(14, meshDataSeries[7, 7], 14d, new PointMetadata3D(lineColour));
            }
        }

        private void drawInterpolatedPoints(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode, ref UniformGridDataSeries3D<double> meshDataSeries)
        {
            // These values stay in place for Roi2x2 and for any mode not matched below.
            uint maxCount = 4;
            uint numbSamplesinY = 4;

            if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi2x2)
            {
                maxCount = 4;
                numbSamplesinY = 4;
            }
            else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3)
            {
                maxCount = 6;
                numbSamplesinY = 6;
            }
            else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4)
            {
                maxCount = 8;
                numbSamplesinY = 8;
            }

            // Indices start at 1 and stop before maxCount, so the outer border of the mesh is
            // never filled. RoiCustom and Roi10x10 keep the Roi2x2 limits of 4, so on their
            // 17-wide mesh only indices 1 to 3 are touched.
            for (int yVal = 1; yVal < numbSamplesinY; ++yVal)
            {
                for (int xVal = 1; xVal < maxCount; ++xVal)
                {
                    bool doInterpolate = false;
                    // Along an odd axis, left, right and centre stay equal to the loop index, so
                    // only an even axis spreads to its neighbours.
                    int xCenter = yVal;
                    int xLeft = yVal;
                    int xRight = yVal;
                    int yCenter = xVal;
                    int yLeft = xVal;
                    int yRight = xVal;

                    // An even first index sits between measured rows yVal-1 and yVal+1. An even
                    // second index does the same for columns, and when both are even the average
                    // runs along the diagonal [y-1,x-1] to [y+1,x+1].
                    if (yVal % 2 == 0)
                    {
                        xCenter = yVal;
                        xLeft = yVal - 1;
                        xRight = yVal + 1;
                        doInterpolate = true;
                    }

                    if (xVal % 2 == 0)
                    {
                        yCenter = xVal;
                        yLeft = xVal - 1;
                        yRight = xVal + 1;
                        doInterpolate = true;
                    }

                    // Cells with both indices odd are skipped. The neighbours read are always
                    // odd-odd measured cells, so the loop order does not change results. A
                    // neighbour reading 0 counts as 0, so 100 beside an empty cell gives 50.
                    if (doInterpolate && meshDataSeries[xCenter, yCenter] == 0)
                    {
                        meshDataSeries[xCenter, yCenter] = interpolate(meshDataSeries[xLeft, yLeft], meshDataSeries[xRight, yRight]);
                    }
                }
            }
        }

        private double interpolate(double val1, double val2, double ratio = 0.5)
        {
            // With the default ratio 0.5 this is the mean: 80 and 120 give 100.
            double retVal = (val1 + val2) * ratio;
            return retVal;
        }

        // Calculate x and z position based on ROI size, ROI Id and object Id
        private void calculateXZVals(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode, uint roiId, uint objectId, float roiSize, ref float xPos, ref float zPos)
        {
            // side 1 is arbitrarily selected
            float sideSize1 = roiSize / 4;
            // With roiSize 8 the offsets are 2 or 6 per axis. objectId 0 or any value above 3
            // gives (2,2), 1 gives (6,6), 2 gives (2,6) and 3 gives (6,2).
            float sideSize2 = roiSize / 4;

            if (objectId == 1)      // bottom right corner
            {
                sideSize1 = roiSize - (roiSize / 4);
                sideSize2 = roiSize - (roiSize / 4);
            }
            else if (objectId == 2) // top left corner
            {
                sideSize1 = roiSize / 4;
                sideSize2 = roiSize - (roiSize / 4);
            }
            else if (objectId == 3) // top right corner
            {
                sideSize1 = roiSize - (roiSize / 4);
                sideSize2 = roiSize / 4;
            }

            // The offsets are added to the origin from getRoiCoords. For example, Roi3x3 with
            // roiId 0 gives an origin of (8,8), and objectId 1 moves it to (14,14).
            getRoiCoords(roiMode, roiId, roiSize, ref xPos, ref zPos);

            xPos += sideSize1; 
            zPos += sideSize2;
        }

        private void calculateXZVals(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode, uint roiId, float roiSize, ref float xPos, ref float zPos)
        {
            // Cells per side: 2, 3 or 4, or the whole square root of RoiCount for the custom
            // modes. A RoiCount of 10 gives 3.
            uint roiCellsDim = 2;

            if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3)
            {
                roiCellsDim = 3;
            }
            else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4)
            {
                roiCellsDim = 4;
            }
            else if ((roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom) || (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10))
            {
                roiCellsDim = (uint)Math.Sqrt(m_rangeSettings.RoiCount);
            }

            uint numberRows = roiCellsDim;
            // ROI ids count down from the far corner. For Roi2x2, id 0 gives 3, so side 1 and
            // other 1 map to (3,3). Id 1 gives 2, which maps to (3,1), and id 3 maps to (1,1).
            uint sideVal = (((roiCellsDim * numberRows) - 1 - roiId) % roiCellsDim);
            uint otherSideVal = (((roiCellsDim * numberRows) - 1 - roiId) / numberRows);
            xPos = otherSideVal;
            zPos = sideVal;
            // The index 2·c+1 puts cell c on an odd mesh index, which leaves the even indices
            // between cells for drawInterpolatedPoints to fill.
            xPos = (2 * xPos) + 1;
            zPos = (2 * zPos) + 1;
        }

        private void calculateXZVals(VL53L1_SERIAL_COMMS_DLL.VL53L1_ROI roi, ref float xPos, ref float zPos)
        {
            // SPAD columns are mirrored, so a low left edge maps to a high mesh index. For
            // example, left 0 and right 3 give a width of 4 and x = 16-0-2+1 = 15.
            float xVal = (float)cAxisSizeSpads - roi.left;
            float zVal = (float)cAxisSizeSpads - roi.bottom;
            float width = roi.right - roi.left + 1;
            float height = roi.top - roi.bottom + 1;
            xPos = (xVal - (width / 2));
            // An ROI spanning bottom 0 to top 15 has a height of 16, giving z = 16-0-8+1 = 9
            // before the +1 below is counted as part of it.
            zPos = (zVal - (height / 2));

            xPos+=1;
            zPos+=1;
        }

        // Calculate center of child ROI location
        private void getRoiCoords(VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode, uint roiId, float roiSize, ref float xPos, ref float zPos)
        {
            // Grid side minus one per mode: 1 for Roi2x2 and unmatched modes, 2 for Roi3x3, 3 for
            // Roi4x4, and the square root of RoiCount minus 1 for the custom modes.
            uint roiCellsDim = 1;

            if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3)
            {
                roiCellsDim = 2;
            }
            else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4)
            {
                roiCellsDim = 3;
            }
            else if ((roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.RoiCustom) || (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi10x10))
            {
                roiCellsDim = (uint)Math.Sqrt(m_rangeSettings.RoiCount) - 1;
            }

            uint numberRows = roiCellsDim;

            // The count runs down from the last id. For Roi3x3 (side 2), id 0 gives 3, so the row
            // is 1 and the column is 1, which places the origin at (8,8) when roiSize is 8.
            uint sideVal = (((roiCellsDim * numberRows) - 1 - roiId) / roiCellsDim);
            uint otherSideVal = (((roiCellsDim * numberRows) - 1 - roiId) % numberRows);

			xPos = ((float)otherSideVal * roiSize);
            zPos = ((float)sideVal * roiSize);
		}

        private void clearDisplay()
        {
            // Swaps in a new empty 17x17 mesh and an empty line series. Since 17 matches only
            // RoiCustom and Roi10x10, the next displayData in any other mode allocates again.
            m_meshDataSeries = new UniformGridDataSeries3D<double>(17, 17);
            m_pointLineDataSeries = new XyzDataSeries3D<double>();

            OnPropertyChanged("PointLineData");
            OnPropertyChanged("SurfaceMeshData");
        }

        private void updateRoi()
        {
        }

        private bool newRoiList()
        {
            bool newList = false;

            return newList;
        }

        // Interfaced to the Xaml       
        public SciChart.Data.Model.IRange AxisRange { get { return new SciChart.Data.Model.DoubleRange(0, cAxisSizeSpads); } set { ; } }

        // Controls the x-axis and z-axis grid changes per ROI mode
        private int AxisMajorDelta
        {
            get
            {
                VL53L1_SERIAL_COMMS_DLL.RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
                // Major grid spacing in axis units: 8 by default, 5 for Roi3x3 and 4 for Roi4x4.
                // With cAxisIncrement 1.0 the division leaves these values unchanged.
                int axisMajorDelta = (int)(8 / cAxisIncrement);
                if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi3x3)
				{
                    axisMajorDelta = (int)(5 / cAxisIncrement);
                }
                else if (roiMode == VL53L1_SERIAL_COMMS_DLL.RoiMode.Roi4x4)
                {
                    axisMajorDelta = (int)(4 / cAxisIncrement);

                }
                return axisMajorDelta;
            }

            set { }
        }

        private void OpacitySlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void PointMarkerCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void SizeSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void CheckMeshTypeChanged(object sender, RoutedEventArgs e)
        {
            if (SurfaceMesh3D != null)
            {
                // Sets SolidWireFrame whatever the sender's state. The null check covers calls
                // made before SurfaceMesh3D has been assigned.
                SurfaceMesh3D.DrawMeshAs = DrawMeshAs.SolidWireFrame;
            }
        }

        private void CheckDrawSkirtChanged(object sender, RoutedEventArgs e)
        {
            if (SurfaceMesh3D != null)
            {
                // Turns the skirt on whatever the sender's state, guarded the same way as the mesh
                // type handler.
                SurfaceMesh3D.DrawSkirt = true;
            }            
        }

        #endregion

        #region Data Binding Members

        /// <summary>
        /// The setter discards values. Only displayData, which allocates a new mesh when the side
        /// changes, and clearDisplay replace the mesh, and each raises the change afterwards.
        /// </summary>
        public SciChart.Charting3D.Model.UniformGridDataSeries3D<double> SurfaceMeshData { get { return m_meshDataSeries; } set { ; } }

        /// <summary>
        /// Read-only in effect. The binding sees a new series only when PointLineData is raised.
        /// </summary>
        public SciChart.Charting3D.Model.XyzDataSeries3D<double> PointLineData { get { return m_pointLineDataSeries; } set { ; } }

        /// <summary>
        /// YAxisRange is raised only in the constructor. checkYAxis instead writes the new range
        /// straight to the chart's YAxis.
        /// </summary>
        public SciChart.Data.Model.DoubleRange YAxisRange { get { return m_yAxisRange; } set { ; } }

        #endregion // Data Binding Members

        public static bool IsInDesignerMode
        {
            // Reads the default value of the design-mode property registered on DependencyObject,
            // which is true when the control is hosted in a designer.
            get { return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue; }
        }
    }
}
