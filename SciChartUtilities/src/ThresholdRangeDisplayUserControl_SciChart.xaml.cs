using System;
using System.Windows;
using System.Windows.Controls;

using SciChartmsd = SciChart.Charting.Model.DataSeries;

namespace SciChartUtilities
{
    /// <summary>
    /// Interaction logic for ThresholdRangeDisplayUserControl_SciChart.xaml: the scrolling range
    /// plot of LiteRangeDisplayUserControl_SciChart plus the upper and lower distance thresholds (in
    /// Proximity mode the proximity threshold and hysteresis),
    /// drawn as two more traces that share the range trace's x values. The signal-rate display
    /// derives from it and plots another value against other thresholds.
    /// </summary>
    public partial class ThresholdRangeDisplayUserControl_SciChart : UserControl
    {
        //-------------------------------------------
        // members
        //-------------------------------------------
        private const Single cMmPerCm = 10;
        private const int cFifoCapacity = 100;

        // header/footer
        private const string cUpperThreshTitleStr = "Upper Thresh";
        private const string cLowerThreshTitleStr = "Lower Thresh";

        // reference
        SensorModel.SensorSystem                        m_sensorSystem;
        Utilities.DebugLog                              m_debugLog;
        protected SensorModel.GeneralSettings           m_generalSettings;
        protected SensorModel.RangeSettings             m_rangeSettings;

        // general
        Boolean                                         m_ranging = false;
        /// <summary>
        /// Thresholds in the plotted unit, re-read by refreshThresholds.
        /// </summary>
        Single                                          m_upperThresh;
        Single                                          m_lowerThresh;

        // SciChart: [0] range, [1] upper threshold, [2] lower threshold
        SciChartmsd.XyDataSeries<int, Single>[]         m_rangeThreshPlotData;
        //--------------------------------------------
        // construction
        //--------------------------------------------
        public ThresholdRangeDisplayUserControl_SciChart()
        {
            m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
            m_debugLog = Utilities.DebugLog.GetDebugLog("");

            m_debugLog.writeLine(Utilities.Utility.methodName());

            m_generalSettings = m_sensorSystem.generalSettings();
            m_rangeSettings = m_sensorSystem.rangeSettings();

            // InitializeComponent creates the RenderableSeries that initialiseGraphs attaches to.
            InitializeComponent();

            initialiseGraphs();
            refreshThresholds();
        }//ThresholdRangeDisplayUserControl_SciChart
        //-------------------------------------------
        // public methods
        //-------------------------------------------
        /// <summary>
        /// Loading event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Routing arguments</param>
        public void loaded(object sender, RoutedEventArgs e)
        {
            refreshDisplay();
        }//loaded
        /// <summary>
        /// Initialise the graphs
        /// </summary>
        void initialiseGraphs()
        {
            // The display-samples setting is only the initial capacity; FifoCapacity caps each trace.
            int displaySampleCount = m_sensorSystem.DisplaySamplesSetting.getVal();

            m_rangeThreshPlotData = new SciChartmsd.XyDataSeries<int, Single>[3];
            m_rangeThreshPlotData[0] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = SeriesName, FifoCapacity = cFifoCapacity };
            m_rangeThreshPlotData[1] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = cUpperThreshTitleStr, FifoCapacity = cFifoCapacity };
            m_rangeThreshPlotData[2] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = cLowerThreshTitleStr, FifoCapacity = cFifoCapacity };
            RenderableSeries0.DataSeries = m_rangeThreshPlotData[0];
            RenderableSeries1.DataSeries = m_rangeThreshPlotData[1];
            RenderableSeries2.DataSeries = m_rangeThreshPlotData[2];
        }//initialiseGraphs
        /// <summary>
        /// Display data
        /// </summary>
        /// <param name="rangeData">Range data</param>
        /// <param name="freq">Actual data frequency</param>
        /// <param name="displayFreq">Requested display frequency</param>
        /// <param name="dataSampleCount">Data sample count, the x value of the new points</param>
        /// <param name="refreshDisplay">Display refreshed wanted?</param>
        public void displayData(API.RangeData rangeData, float freq, float displayFreq, int dataSampleCount, bool refreshDisplay)
        {
            try
            {
                m_rangeThreshPlotData[0].Append(dataSampleCount, plotValue(rangeData));
                m_rangeThreshPlotData[1].Append(dataSampleCount, m_upperThresh);
                m_rangeThreshPlotData[2].Append(dataSampleCount, m_lowerThresh);
            }
            catch (Exception exception)
            {
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + exception.Message);
            }
        }//displayData
        public RoutedEventHandler RefreshHandler
        {
            // Each get returns a new delegate wrapping refresh. The setter discards any value
            // assigned.
            get { return new RoutedEventHandler(refresh); }
            set { }
        }//RefreshHandler
        /// <summary>
        /// Refresh the axes
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        public void refresh(object sender, RoutedEventArgs e)
        {
            refreshDisplay();
        }//refresh
        /// <summary>
        /// Refresh the axes
        /// </summary>
        private void refreshAxes()
        {
            double min, max;
            readAxisLimits(out min, out max);

            if (sciChart.YAxis.VisibleRange.Max.CompareTo(max) != 0 || sciChart.YAxis.VisibleRange.Min.CompareTo(min) != 0)
                sciChart.YAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(min, max);
        }//refreshAxes
        //-------------------------------------------
        // what is plotted
        //-------------------------------------------
        protected virtual string SeriesName { get { return "Range(cm)"; } }
        /// <summary>
        /// Readings above 5000 cm are plotted as NaN (a gap), as in the Lite range plot; the
        /// caller's rangeData is left unchanged.
        /// </summary>
        protected virtual Single plotValue(API.RangeData rangeData)
        {
            return (rangeData.trueRange_cm > 5000.0) ? Single.NaN : rangeData.trueRange_cm;
        }
        protected virtual void readAxisLimits(out double min, out double max)
        {
            min = m_generalSettings.RangeDisplayMin.getVal();
            max = ProximityMode ? m_generalSettings.RangeDisplayProxMax.getVal() : m_generalSettings.RangeDisplayMax.getVal();
        }
        /// <summary>
        /// The distance thresholds, in cm (the settings hold mm): in Proximity mode the proximity
        /// threshold plus its hysteresis and the threshold itself, else the autonomous ones.
        /// </summary>
        protected virtual void readThresholds(out Single upper, out Single lower)
        {
            if (ProximityMode)
            {
                upper = (m_rangeSettings.ProxThreshMm.getVal() + m_rangeSettings.ProxThreshMmHysteresis.getVal()) / cMmPerCm;
                lower = m_rangeSettings.ProxThreshMm.getVal() / cMmPerCm;
            }
            else
            {
                upper = m_rangeSettings.DistanceThresholdHigh.getVal() / cMmPerCm;
                lower = m_rangeSettings.DistanceThresholdLow.getVal() / cMmPerCm;
            }
        }
        private bool ProximityMode
        {
            get { return m_rangeSettings.RangingMode.getVal() == API.VL53L1_SERIAL_COMMS_DLL.RangingMode.Proximity; }
        }
        /// <summary>
        /// Capture/display of range data in progress?
        /// </summary>
        public Boolean Ranging
        {
            get { return m_ranging; }
            set { m_ranging = value; }
        }//Ranging
        /// <summary>
        /// Apply new settings
        /// </summary>
        public void refreshDisplay()
        {
            refreshAxes();
        }//refreshDisplay
        /// <summary>
        /// Re-read the thresholds from the range settings. Points appended from now on use the new
        /// values.
        /// </summary>
        public void refreshThresholds()
        {
            readThresholds(out m_upperThresh, out m_lowerThresh);
        }//refreshThresholds
        /// <summary>
        /// Start of ranging: thresholds and axes of the mode it ranges in
        /// </summary>
        public void start()
        {
            m_ranging = true;
            refreshThresholds();
            refreshAxes();
        }//start
        /// <summary>
        /// End of ranging
        /// </summary>
        public void stop()
        {
            m_ranging = false;
        }//stop
        /// <summary>
        /// Clear the display. The x values come from the caller, so the next point is plotted at
        /// the dataSampleCount it passes to displayData.
        /// </summary>
        /// <param name="dataSampleCount">Data sample count the caller restarts from</param>
        public void reset(int dataSampleCount)
        {
            foreach (var plotData in m_rangeThreshPlotData)
                plotData.Clear();
        }//reset
    }//ThresholdRangeDisplayUserControl_SciChart
}//SciChartUtilities
