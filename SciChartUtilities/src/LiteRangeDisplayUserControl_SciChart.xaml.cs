/*
 * Hosts a SciChart chart that plots range readings in centimetres against a running sample index.
 * The constructor fetches the sensor system, debug log and settings, builds the XAML, makes itself
 * the data context and creates one default series. initialiseGraphs(dataTitles, ...) can later
 * replace that with titled series bound to the four fixed renderable series. Both displayData
 * overloads append points and advance the same m_dataSampleCount counter. loaded and refresh both
 * go through refreshDisplay, which notifies ApplicationOnline and re-reads the Y-axis limits from
 * the general settings.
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
    /// Interaction logic for LiteRangeDisplayUserControl_SciChart.xaml
    /// </summary>
    public partial class LiteRangeDisplayUserControl_SciChart : UserControl, INotifyPropertyChanged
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
            // The null check means raising a change with no subscribers does nothing instead of
            // throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }//OnPropertyChanged
        /// <summary>
        /// Refresh routed event
        /// </summary>
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(LiteRangeDisplayUserControl_SciChart));
        //-------------------------------------------
        // members
        //-------------------------------------------
        // basic stuff
        private const int cDataFilterSamples = 5;
        private const int cMilliSecsPerSec = 1000;

        /// <summary>
        /// Default Y-axis bounds in centimetres; refreshAxes overwrites the working bounds from the
        /// general settings on its first run.
        /// </summary>
        private const int cRange_cm_Max = 125;
        private const int cRange_cm_Min = 0;
        private const Single cMmPerCm = 10;

        // header/footer
        private const string cUpperThreshTitleStr = "Upper Thresh";
        private const string cLowerThreshTitleStr = "Lower Thresh";

        // reference
        SensorModel.SensorSystem                        m_sensorSystem;
        /// <summary>
        /// Fetched once in the constructor and kept for the control's lifetime.
        /// </summary>
        Utilities.DebugLog                                 m_debugLog;
        SensorModel.GeneralSettings                     m_generalSettings;
        SensorModel.RangeSettings                       m_rangeSettings;

        // general
        API.RangeData                                        m_rangeData=new API.RangeData();
        /// <summary>
        /// Changed only through the Ranging property; its setter here raises no PropertyChanged.
        /// </summary>
        Boolean                                              m_ranging = false;
        SolidColorBrush                                      m_rangePlotterColour = Brushes.Azure;
        /// <summary>
        /// Starts at the constant defaults and is replaced with RangeDisplayMax/RangeDisplayMin
        /// each time refreshAxes runs.
        /// </summary>
        int                                                  m_rangeMax_cm = cRange_cm_Max;
        int                                                  m_rangeMin_cm = cRange_cm_Min;
        
        //2016-11-07
        //SciChart
        SciChartms.DataSeries.XyDataSeries<int, Single>[]    m_rangeThreshPlotData;
        /// <summary>
        /// X coordinate for the next appended point, starting at 0. Both displayData overloads
        /// advance it, and reset clears the series without zeroing it, so X values keep rising
        /// after a reset.
        /// </summary>
        int                                                  m_dataSampleCount;
        //--------------------------------------------    
        // construction
        //--------------------------------------------       
        public LiteRangeDisplayUserControl_SciChart()
        {
            // The sensor system and debug log come from static accessors rather than being passed
            // in, so every instance of this control shares whatever those accessors return.
            m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
            m_debugLog = Utilities.DebugLog.GetDebugLog("");

            // Records entry into the constructor by its method name.
            m_debugLog.writeLine(Utilities.Utility.methodName());

            // Settings objects are read from the sensor system before InitializeComponent, so
            // refreshAxes can use them as soon as the control loads.
            m_generalSettings = m_sensorSystem.generalSettings();
            m_rangeSettings = m_sensorSystem.rangeSettings();

            // Must run before initialiseGraphs, because the named chart elements it touches
            // (RenderableSeries0, sciChart) are only assigned when the XAML is loaded.
            InitializeComponent();

            // Bindings in the XAML that name no explicit source resolve against this control's own
            // properties, such as ApplicationOnline.
            this.DataContext = this;

            //2016-11-07
            initialiseGraphs();
        }//LiteRangeDisplayUserControl_SciChart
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
            // Loading simply applies the current settings to the display.
            refreshDisplay();
        }//loaded
        /// <summary>
        /// Initialise the graphs
        /// </summary>
        void initialiseGraphs()
        {
            // The displaySettings sample count goes to the series constructor; the object
            // initializer then sets FifoCapacity to 100, and initializers run after the
            // constructor, so 100 is the value the property ends with.
            int displaySampleCount = m_sensorSystem.DisplaySamplesSetting.getVal();

            // 2016-11-07

            // SciChart logic
            m_rangeThreshPlotData = new SciChartmsd.XyDataSeries<int, Single>[4];
            // range data series
            m_rangeThreshPlotData[0] = new SciChartmsd.XyDataSeries<int, Single>(displaySampleCount) { SeriesName = "Range(cm)", FifoCapacity=100};
            // Only slot 0 of the four-slot array is filled here. displayData(Single[]) needs
            // initialiseGraphs(dataTitles, ...) to have run first, or it throws on the empty slots
            // and shows the error box.
            RenderableSeries0.DataSeries = m_rangeThreshPlotData[0];
        }//initialiseGraphs()
        /// <summary>
        /// Initialise the graphs
        /// </summary>
        /// <param name="dataTitles">Data titles</param>
        /// <param name="fifoCapacity">FIFO capacity</param>
        /// <param name="yAxisMax">Y axis max</param>
        /// <param name="yAxisLabel">Y axis label</param>
        public void initialiseGraphs(string[] dataTitles, int fifoCapacity, Single yAxisMax, string yAxisLabel)
        {
            // SciChart logic
            // remove any existing stuff
            RenderableSeries0.DataSeries = null;
            // Clearing all four renderable series first means that, with fewer than four titles,
            // the unused series stop showing old data.
            RenderableSeries1.DataSeries = null;
            RenderableSeries2.DataSeries = null;
            RenderableSeries3.DataSeries = null;

            // The array is sized to the title count, which may exceed four.
            m_rangeThreshPlotData = new SciChartmsd.XyDataSeries<int, Single>[dataTitles.Length];
            for (int idx = 0; idx < dataTitles.Length; idx++)
            {
                // Each series gets its title from dataTitles and the caller's fifoCapacity, both
                // passed to the constructor and set on FifoCapacity.
                m_rangeThreshPlotData[idx] = new SciChartmsd.XyDataSeries<int, Single>(fifoCapacity) { SeriesName = dataTitles[idx], FifoCapacity = fifoCapacity };

                // Index 0 to 3 map one-to-one onto the four renderable series declared in the
                // XAML. Series at index 4 or above are still created and stored but are bound to
                // nothing, so they never appear on the chart.
                switch (idx)
                {
                    case 0:
                        RenderableSeries0.DataSeries = m_rangeThreshPlotData[idx];
                        break;
                    case 1:
                        RenderableSeries1.DataSeries = m_rangeThreshPlotData[idx];
                        break;
                    case 2:
                        RenderableSeries2.DataSeries = m_rangeThreshPlotData[idx];
                        break;
                    case 3:
                        RenderableSeries3.DataSeries = m_rangeThreshPlotData[idx];
                        break;
                    default:
                        continue;
                }//switch
            }//for

            //refresh
            this.refreshAxes();

        }//initialiseGraphs(dataTitles, fifoCapacity, yAxisMax, yAxisLabel)
        //2016-12-20
        /// <summary>
        /// Display data
        /// </summary>
        /// <param name="rangeData">Range data</param>
        public void displayData(API.RangeData rangeData)
        {
            try
            {
                // Readings above 5000 cm are replaced with NaN before plotting. For example, 6000
                // becomes NaN, while exactly 5000 is plotted as is.
                if (rangeData.trueRange_cm > 5000.0)
                    rangeData.trueRange_cm = Single.NaN;

                //2016-11-07
                // append new point
                m_rangeThreshPlotData[0].Append(m_dataSampleCount++, rangeData.trueRange_cm);
            }
            catch (Exception exception)
            {
                // Any failure, such as an uninitialised series array, is shown in a message box
                // prefixed with the method name instead of propagating; no point is appended in
                // that case.
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + exception.Message);
            }
        }//displayData(rangeData)
        /// <summary>
        /// Display data
        /// </summary>
        /// <param name="trueRangeData_cm">True range data, in cm</param>
        public void displayData(Single[] trueRangeData_cm)
        {
            try
            {
                int arrayLength = trueRangeData_cm.Length;

                // Only the first four values are used, matching the four renderable series.
                if (arrayLength > 4) arrayLength = 4;

                // All values from one call share the same X. For example, with the counter at 7,
                // the call [10, 20, 30, 40, 50] appends four points at X = 7, drops 50 and leaves
                // the counter at 8.
                for (int idx = 0; idx < arrayLength; idx++)
                {
                    // If the array holds more values than there are series, indexing past the
                    // series array throws. Points appended before that stay, and the counter is
                    // not advanced.
                    m_rangeThreshPlotData[idx].Append(m_dataSampleCount, trueRangeData_cm[idx]);
                }//for

                // Incremented once per call, not once per value, so all series stay aligned on the
                // same sample index.
                m_dataSampleCount++;
            }
            catch (Exception exception)
            {
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + exception.Message);
            }
        }//displayData(trueRangeData_cm)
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
            // The limits are re-read from the settings on every call, so settings changes appear
            // at the next refresh or initialiseGraphs.
            m_rangeMax_cm = m_generalSettings.RangeDisplayMax.getVal();
            m_rangeMin_cm = m_generalSettings.RangeDisplayMin.getVal();

            // The range is replaced only when either bound differs. For example, a visible 0..125
            // with settings 0..125 is left alone, while a settings max of 200 gives a new range of
            // 0..200.
            if (sciChart.YAxis.VisibleRange.Max.CompareTo((double)m_rangeMax_cm) != 0 || sciChart.YAxis.VisibleRange.Min.CompareTo((double)m_rangeMin_cm) != 0)
                sciChart.YAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(m_rangeMin_cm, m_rangeMax_cm);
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
            // Offline. The setter ignores writes.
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
            set { m_ranging = value; }
        }//Ranging
        //-------------------------------------------
        // public methods
        //-------------------------------------------
        /// <summary>
        /// Apply new settings
        /// </summary>
        public void refreshDisplay()
        {
            // Raises a change for ApplicationOnline so bound UI re-reads it before the axis limits
            // are re-applied.
            OnPropertyChanged("ApplicationOnline");
            refreshAxes();
        }//refreshDisplay
        /// <summary>
        /// reset the display
        /// </summary>
        public void reset()
        {
            //2016-11-07
            foreach (var series in m_rangeThreshPlotData)
                if (series != null) series.Clear();
        }//reset
    }//LiteRangeDisplayUserControl_SciChart
}//SciChartUtilities
