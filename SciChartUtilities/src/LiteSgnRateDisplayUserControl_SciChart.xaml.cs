/*
 * Hosts a SciChart chart that plots signal rate in Mcps against a sample index supplied by the
 * caller. The constructor collects the sensor system, debug log and settings, builds the XAML,
 * creates a single series bound to RenderableSeries0, then makes itself the data context.
 * displayData appends one point per call, and reset clears that series. loaded and refresh go
 * through refreshDisplay, which notifies ApplicationOnline and sets the Y-axis top from the
 * SignalRateDisplayMax setting, while the bottom stays at the zero constant.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using WPFUtilities = SciChartUtilities;
using SciCharts = SciChart.Charting.Visuals.Axes;
using SciChartms = SciChart.Charting.Model;
using SciChartmsd = SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
 
namespace SciChartUtilities
{ 
    /// <summary>
    /// Interaction logic for LiteSgnRateDisplayUserControl_SciChart.xaml
    /// </summary>
    public partial class LiteSgnRateDisplayUserControl_SciChart : UserControl, INotifyPropertyChanged
    {
        //--------------------------------------------
        // events
        //--------------------------------------------
        /// <summary>
        /// property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when a property changes
        /// </summary>
        /// <param name="name">Name of the property</param>
        private void OnPropertyChanged(string name)
        {
            // The null check means raising a change with no subscribers does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }//OnPropertyChanged
        /// <summary>
        /// Refresh routed event
        /// </summary>
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(LiteSgnRateDisplayUserControl_SciChart));
        //-------------------------------------------
        // members
        //-------------------------------------------
        // basic stuff
        private const int cDataFilterSamples = 5;
        private const int cMilliSecsPerSec = 1000;

        /// <summary>
        /// Default Y-axis bounds in Mcps. The maximum is replaced from settings in refreshAxes; the
        /// minimum keeps this value, since nothing in this class assigns it.
        /// </summary>
        private const Single cSignalRateMcpsMax = 20;   // upper plot limit
        private const Single cSignalRateMcpsMin = 0;    // lower plot limit 
        private const Single cMmPerCm = 10;

        // reference
        SensorModel.SensorSystem                        m_sensorSystem;
        Utilities.DebugLog                                 m_debugLog;
        SensorModel.GeneralSettings                     m_generalSettings;
        SensorModel.RangeSettings                       m_rangeSettings;

        // general
        API.RangeData                                               m_rangeData=new API.RangeData();
        Boolean                                                     m_ranging = false;
        SolidColorBrush                                             m_rangePlotterColour = Brushes.Azure;
        /// <summary>
        /// Working axis bounds used by refreshAxes to decide whether the visible range must change.
        /// </summary>
        Single                                                      m_signalRateMax_Mcps = cSignalRateMcpsMax;
        Single                                                      m_signalRateMin_Mcps = cSignalRateMcpsMin;

        // data capture
        
        //2016-11-07
        //SciChart
        SciChartms.DataSeries.XyDataSeries<int, Single>[]           m_ratePlotData;
        //--------------------------------------------    
        // construction
        //--------------------------------------------       
        public LiteSgnRateDisplayUserControl_SciChart()
        {
            // The sensor system and debug log come from static accessors, so every instance shares
            // what those accessors return.
            m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
            m_debugLog = Utilities.DebugLog.GetDebugLog("");

            m_debugLog.writeLine(Utilities.Utility.methodName());

            // Both settings objects are read before the XAML is built, so they are ready once
            // loaded triggers refreshAxes.
            m_generalSettings = m_sensorSystem.generalSettings();
            m_rangeSettings = m_sensorSystem.rangeSettings();

            // Must precede initialiseGraphs, which binds to RenderableSeries0, an element created
            // by the XAML load.
            InitializeComponent();

            //2016-11-07
            initialiseGraphs();

            // Set after the series are created. Bindings with no explicit source then resolve
            // against this control's properties.
            this.DataContext = this;
        }//LiteSgnRateDisplayUserControl_SciChart
        //-------------------------------------------
        // public methods
        //-------------------------------------------
        // event driven
        /// <summary>
        /// Loading event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Routing arguments</param>
        public void loaded(object sender, RoutedEventArgs e)
        {
            // Loading applies the current settings to the display.
            refreshDisplay();
        }//loaded
        /// <summary>
        /// Initialise the graphs
        /// </summary>
        void initialiseGraphs()
        {
            // The displaySettings sample count is passed to the series constructor. The object
            // initializer then sets FifoCapacity to 100, which is the value the property keeps.
            int displaySampleCount = m_sensorSystem.DisplaySamplesSetting.getVal();

            // SciChart logic
            m_ratePlotData = new SciChartmsd.XyDataSeries<int, Single>[4];
            // range data series
            m_ratePlotData[0] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = "Signal Rate(mcps)", FifoCapacity=100};
            // Only slot 0 is created and bound; the other three array slots stay null, and the
            // rest of this class only uses slot 0.
            RenderableSeries0.DataSeries = m_ratePlotData[0];
        }//initialiseGraphs()
        //2016-12-20
        /// <summary>
        /// Display data
        /// </summary>
        /// <param name="rangeData">Range data</param>
        /// <param name="freq">Actual data frequency</param>
        /// <param name="displayFreq">Requested display frequency</param>
        /// <param name="dataSampleCount">Data sample count</param>
        /// <param name="refreshDisplay">Display refreshed wanted?</param>
        public void displayData(API.RangeData rangeData, float freq, float displayFreq, int dataSampleCount, bool refreshDisplay)
        {
            // The point takes its X from the caller's dataSampleCount and its Y from
            // rangeData.signalRate_Mcps, so the caller controls the sample numbering.
            try
            {
                //2016-11-07
                // append new point
                m_ratePlotData[0].Append(dataSampleCount, rangeData.signalRate_Mcps);
            }
            catch (Exception exception)
            {
                // Failures, such as a null rangeData, are shown in a message box prefixed with the
                // method name instead of propagating.
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + exception.Message);
            }
        }//displayData
        //2016-11-18
        public RoutedEventHandler RefreshHandler
        {
            // Each read returns a new delegate wrapping refresh; the setter ignores any assigned
            // value.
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
            // Same path as loaded: notify ApplicationOnline and re-apply the axis limits.
            refreshDisplay();
        }//refresh
        /// <summary>
        /// Refresh the axes
        /// </summary>
        private void refreshAxes()
        {
            m_generalSettings.SignalRateDisplayMax.getVal();
            // Only the top of the range follows settings. For example, a SignalRateDisplayMax of
            // 30 gives a Y range of 0..30.
            m_signalRateMax_Mcps = m_generalSettings.SignalRateDisplayMax.getVal();
            
            // The range is replaced only when a bound differs from the current one, so repeated
            // refreshes with unchanged settings leave the axis alone.
            if (sciChart.YAxis.VisibleRange.Max.CompareTo((double)m_signalRateMax_Mcps) != 0 || sciChart.YAxis.VisibleRange.Min.CompareTo((double)m_signalRateMin_Mcps) != 0)
                sciChart.YAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(m_signalRateMin_Mcps, m_signalRateMax_Mcps);
        }//refreshAxes
        //-------------------------------------------
        // public accessors
        //-------------------------------------------
        //----------------------------
        // general
        //----------------------------
        /// <summary>
        /// Application online?
        /// </summary>
        public bool ApplicationOnline
        {
            // Returns false when there is no sensor system; otherwise it is the inverse of
            // Offline. Writes are ignored.
            get { bool returnVal = false;
                if (m_sensorSystem != null)
                returnVal = (m_sensorSystem.Offline == false);
                return returnVal; }
            set { }
        }//ApplicationOnline
        //------------------------------
        // capture/display
        //------------------------------
        /// <summary>
        /// Capture/display of range data in progress?
        /// </summary>
        public Boolean Ranging
        {
            get { return m_ranging; }
            // Raising PropertyChanged lets bound UI follow changes to the ranging state.
            set { m_ranging = value; OnPropertyChanged("Ranging"); }
        }//Ranging
        //-------------------------------------------
        // public methods
        //-------------------------------------------
        /// <summary>
        /// Apply new settings
        /// </summary>
        public void refreshDisplay()
        {
            // Notifies ApplicationOnline first, then re-applies the axis limits from the current
            // settings.
            OnPropertyChanged("ApplicationOnline");
            refreshAxes();
        }//refreshDisplay
        /// <summary>
        /// Clear display data
        /// </summary>
        public void reset()
        {
            //2016-11-07
            m_ratePlotData[0].Clear();
        }//reset
        
    }//LiteSgnRateDisplayUserControl_SciChart
}//SciChartUtilities
