using System;
using System.Windows;
using System.Windows.Controls;

using SciChartmsd = SciChart.Charting.Model.DataSeries;

namespace SciChartUtilities
{
    /// <summary>
    /// Interaction logic for ThresholdSgnRateDisplayUserControl_SciChart.xaml: the scrolling
    /// signal-rate plot of LiteSgnRateDisplayUserControl_SciChart plus the upper and lower rate
    /// thresholds, drawn as two more traces that share the rate trace's x values.
    /// </summary>
    public partial class ThresholdSgnRateDisplayUserControl_SciChart : UserControl
    {
        //-------------------------------------------
        // members
        //-------------------------------------------
        private const Single cSignalRateMcpsMax = 20;   // upper plot limit
        private const Single cSignalRateMcpsMin = 0;    // lower plot limit
        private const int cFifoCapacity = 100;

        // header/footer
        private const string cUpperThreshTitleStr = "Upper Thresh";
        private const string cLowerThreshTitleStr = "Lower Thresh";

        // reference
        SensorModel.SensorSystem                        m_sensorSystem;
        Utilities.DebugLog                              m_debugLog;
        SensorModel.GeneralSettings                     m_generalSettings;
        SensorModel.RangeSettings                       m_rangeSettings;

        // general
        Boolean                                         m_ranging = false;
        Single                                          m_signalRateMax_Mcps = cSignalRateMcpsMax;
        Single                                          m_signalRateMin_Mcps = cSignalRateMcpsMin;
        /// <summary>
        /// Thresholds in Mcps, re-read by refreshThresholds.
        /// </summary>
        Single                                          m_upperThresh_Mcps;
        Single                                          m_lowerThresh_Mcps;

        // SciChart: [0] signal rate, [1] upper threshold, [2] lower threshold
        SciChartmsd.XyDataSeries<int, Single>[]         m_ratePlotData;
        //--------------------------------------------
        // construction
        //--------------------------------------------
        public ThresholdSgnRateDisplayUserControl_SciChart()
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
        }//ThresholdSgnRateDisplayUserControl_SciChart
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

            m_ratePlotData = new SciChartmsd.XyDataSeries<int, Single>[3];
            m_ratePlotData[0] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = "Signal Rate(mcps)", FifoCapacity = cFifoCapacity };
            m_ratePlotData[1] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = cUpperThreshTitleStr, FifoCapacity = cFifoCapacity };
            m_ratePlotData[2] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = cLowerThreshTitleStr, FifoCapacity = cFifoCapacity };
            RenderableSeries0.DataSeries = m_ratePlotData[0];
            RenderableSeries1.DataSeries = m_ratePlotData[1];
            RenderableSeries2.DataSeries = m_ratePlotData[2];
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
                m_ratePlotData[0].Append(dataSampleCount, rangeData.signalRate_Mcps);
                m_ratePlotData[1].Append(dataSampleCount, m_upperThresh_Mcps);
                m_ratePlotData[2].Append(dataSampleCount, m_lowerThresh_Mcps);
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
            m_signalRateMax_Mcps = m_generalSettings.SignalRateDisplayMax.getVal();

            if (sciChart.YAxis.VisibleRange.Max.CompareTo((double)m_signalRateMax_Mcps) != 0 || sciChart.YAxis.VisibleRange.Min.CompareTo((double)m_signalRateMin_Mcps) != 0)
                sciChart.YAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(m_signalRateMin_Mcps, m_signalRateMax_Mcps);
        }//refreshAxes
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
        /// Re-read the signal-rate thresholds (Mcps) from the range settings. Points appended from
        /// now on use the new values.
        /// </summary>
        public void refreshThresholds()
        {
            m_upperThresh_Mcps = m_rangeSettings.RateThresholdHighMcps.getVal();
            m_lowerThresh_Mcps = m_rangeSettings.RateThresholdLowMcps.getVal();
        }//refreshThresholds
        /// <summary>
        /// Start of ranging
        /// </summary>
        public void start()
        {
            m_ranging = true;
            refreshThresholds();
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
            foreach (var plotData in m_ratePlotData)
                plotData.Clear();
        }//reset
    }//ThresholdSgnRateDisplayUserControl_SciChart
}//SciChartUtilities
