/*
 * Plots the ranges of four tracked objects on a SciChart chart. Outside the designer, the
 * constructor fetches the sensor system, debug log and general settings, builds four FIFO data
 * series and binds them to four renderable series, then makes itself the DataContext. displayData
 * appends one point per object and reset clears all four series. refreshDisplay re-announces
 * ApplicationOnline and reapplies the Y axis range from settings, and is reached from the loaded
 * and refresh handlers.
 */
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Core.Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SensorModel;
using System.Windows.Media.Media3D;
using SciChart.Charting3D.Drawing;
using SciChart.Charting3D.Model3D;
using SciChart.Charting3D.Themes;
using SciChart.Charting3D.Visuals.PointMarkers;
using SciChart.Charting3D.Visuals;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using Utilities;
using System.Reflection;
using API;
using System.Windows.Controls.Primitives;
using System.Windows.Shell;


namespace SciChartUtilities
{
    /// <summary>
    /// Interaction logic for RangeDisplayUserControl1.xaml
    /// </summary>
    public partial class RangeDisplayUserControl1 : UserControl, INotifyPropertyChanged
    {
        public delegate void NextPrimeDelegate();
        public event PropertyChangedEventHandler PropertyChanged;
        private const int cDataFilterSamples = 5;
        private const int cMilliSecsPerSec = 1000;
        private const int cRange_cm_Max = 125;
        private const int cRange_cm_Min = 0;
        private const float cMmPerCm = 10.0F;

        private const string cUpperThreshTitleStr = "Upper Thresh";
        private const string cLowerThreshTitleStr = "Lower Thresh";

        private SensorSystem m_sensorSystem = null;
        private DebugLog m_debugLog = null;
        private GeneralSettings m_generalSettings = null;

        private API.RangeData m_rangeData = new API.RangeData();
        private SolidColorBrush m_rangePlotterColour = System.Windows.Media.Brushes.Azure;
        private bool m_ranging = false;
        int m_rangeMin_cm = cRange_cm_Min;
        int m_rangeMax_cm = cRange_cm_Max;
        XyDataSeries<int, float>[] m_rangePlotData = null;
        //
        // DesignMode test.
        public static bool IsInDesignerMode
        {
            get
            {
                // The default value of IsInDesignMode registered for DependencyObject is true
                // inside the designer and false at run time, so this works without a live element.
                return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }
        //
        public RangeDisplayUserControl1()
        {
            // In the designer nothing runs: every field stays null and InitializeComponent is not
            // called.
            if (!IsInDesignerMode)
            {
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utility.methodName());
                m_debugLog.writeLine(System.Reflection.Assembly.GetExecutingAssembly().Location);

                m_generalSettings = m_sensorSystem.generalSettings();

                // The order matters: InitialiseGraphs reads m_sensorSystem and needs the named
                // renderable series that InitializeComponent creates.
                InitializeComponent();
                InitialiseGraphs();
                this.DataContext = this;
            }
        }
        //
        public void loaded(object sender, RoutedEventArgs e)
        {
            if (!IsInDesignerMode)
            {
                refreshDisplay();
            }
        }
        //
        private void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null, so raising it unchecked would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        //
        public bool ApplicationOnline
        {
            get
            {
                // Reports false when there is no sensor system, as in the designer.
                bool result = false;
                if (m_sensorSystem != null)
                {
                    result = !(m_sensorSystem.Offline);
                }
                return result;
            }
            set
            {
            }
        }
        //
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
        //
        public int RangeMax_cm
        {
            get
            {
                return m_rangeMax_cm;
            }
            set
            {
                // Only stores the value and raises no change notice; refreshAxes later overwrites
                // the field from the general settings.
                if (m_rangeMax_cm != value)
                {
                    m_rangeMax_cm = value;
                }
            }
        }
        //
        public int RangeMin_cm
        {
            get
            {
                return m_rangeMin_cm;
            }
            set
            {
                if (m_rangeMin_cm != value)
                {
                    m_rangeMin_cm = value;
                }
            }
        }
        //
        public SolidColorBrush RangePlotterColour
        {
            get
            {
                return m_rangePlotterColour;
            }
            set
            {
                m_rangePlotterColour = value;
                // The notice is what lets a binding on RangePlotterColour pick up the new brush.
                OnPropertyChanged("RangePlotterColour");

            }
        }
        //
        public void setRangeDataSource(XyDataSeries<int, float>[] dataSource)
        {
            // The array must hold exactly RangeDataID.DataTypes series. For example, three series
            // give an exception whose message names the required and the given counts. Only
            // indices 0 to 3 are bound to the chart.
            if (dataSource.Length == (int)RangeDataID.DataTypes)
            {
                this.RenderableSeries0.DataSeries = dataSource[0];
                this.RenderableSeries1.DataSeries = dataSource[1];
                this.RenderableSeries2.DataSeries = dataSource[2];
                this.RenderableSeries3.DataSeries = dataSource[3];
            }
            else
            {
                // Nothing has been rebound when this throws, so the chart keeps its earlier
                // series.
                throw (new Exception(Utility.methodName() + String.Format("Data Sources :{0} required, {1} given. ", RangeDataID.DataTypes, dataSource.Length)));
            }
        }
        //
        private void InitialiseGraphs()
        {
            // The display sample setting only sets the initial size of each series. FifoCapacity
            // 100 keeps just the latest 100 points and drops older ones as new ones arrive.
            int dataSamples = m_sensorSystem.DisplaySamplesSetting.getVal();

            // Range data.
            m_rangePlotData = new XyDataSeries<int, float>[4];
            m_rangePlotData[0] = new XyDataSeries<int, float>(dataSamples) { SeriesName = "Obj1", FifoCapacity = 100 };
            m_rangePlotData[1] = new XyDataSeries<int, float>(dataSamples) { SeriesName = "Obj2", FifoCapacity = 100 };
            m_rangePlotData[2] = new XyDataSeries<int, float>(dataSamples) { SeriesName = "Obj3", FifoCapacity = 100 };
            m_rangePlotData[3] = new XyDataSeries<int, float>(dataSamples) { SeriesName = "Obj4", FifoCapacity = 100 };

            // Binds each series to the renderable series of the same index, so Obj1 to Obj4 map to
            // RenderableSeries0 to RenderableSeries3.
            this.RenderableSeries0.DataSeries = m_rangePlotData[0];
            this.RenderableSeries1.DataSeries = m_rangePlotData[1];
            this.RenderableSeries2.DataSeries = m_rangePlotData[2];
            this.RenderableSeries3.DataSeries = m_rangePlotData[3];
        }
        //
        public void displayData(List<API.RangeData> rangeData, float freq, float displayFreq, int dataSampleCount, bool refreshDisplay)
        {
            try
            {
                // X is the caller's sample count and Y is each object's trueRange_cm. The list
                // needs at least four entries. If entry 2 is missing, series 0 and 1 have already
                // received their point before the exception.
                m_rangePlotData[0].Append(dataSampleCount, rangeData[0].trueRange_cm);
                m_rangePlotData[1].Append(dataSampleCount, rangeData[1].trueRange_cm);
                m_rangePlotData[2].Append(dataSampleCount, rangeData[2].trueRange_cm);
                m_rangePlotData[3].Append(dataSampleCount, rangeData[3].trueRange_cm);
            }
            catch (Exception xe)
            {
                // Errors surface as a message box rather than propagating to the caller.
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + xe.Message);
            }
        }
        //
        private void refreshAxes()
        {
            // Settings are the source of truth for the axis and replace any value set through
            // RangeMin_cm or RangeMax_cm.
            m_rangeMax_cm = m_generalSettings.RangeDisplayMax.getVal();
            m_rangeMin_cm = m_generalSettings.RangeDisplayMin.getVal();

            // A new range is assigned only when either bound differs. With settings 0 to 125 and
            // an axis already showing 0 to 125, the axis is left untouched.
            if ((this.sciChart.YAxis.VisibleRange.Max.CompareTo((double)m_rangeMax_cm) != 0) ||
                    (this.sciChart.YAxis.VisibleRange.Min.CompareTo((double)m_rangeMin_cm) != 0))
            {
                this.sciChart.YAxis.VisibleRange = new SciChart.Data.Model.DoubleRange(m_rangeMin_cm, m_rangeMax_cm);
            }
        }
        //
        private int yAxisMargin()
        {
            // Gives 5% of the span, rounded. For example, 0 to 125 gives 125 / 20 = 6.25, which
            // rounds to 6.
            return (int)Math.Round((m_rangeMax_cm - m_rangeMin_cm) / 20.0F, 0);
        }
        //
        public void start()
        {
        }
        //
        public void resume()
        {
        }
        //
        public void stop()
        {
            // Stopping only restores the default Azure plot colour; the plotted data is kept.
            RangePlotterColour = System.Windows.Media.Brushes.Azure;
        }
        //
        public void reset()
        {
            RangePlotterColour = System.Windows.Media.Brushes.Azure;
            // Clearing all four series empties the chart but keeps the same objects bound to the
            // renderable series.
            m_rangePlotData[0].Clear();
            m_rangePlotData[1].Clear();
            m_rangePlotData[2].Clear();
            m_rangePlotData[3].Clear();
        }
        //
        public void refreshDisplay()
        {
            // ApplicationOnline has no backing field, so raising this makes bindings read the
            // sensor system's current offline state again.
            OnPropertyChanged("ApplicationOnline");
            refreshAxes();
        }
        //
        public RoutedEventHandler RefreshHandler
        {
            get
            {
                // Each read gives a new delegate bound to refresh on this control.
                return new RoutedEventHandler(refresh);
            }
            set
            {
            }
        }
        //
        public void refresh(object sender, RoutedEventArgs e)
        {
            refreshDisplay();
        }
        //
        public void suspendUpdates()
        {
            // The using block ends straight away, so the suspension is released as soon as it is
            // taken; disposing the suspender is what lets the chart update again.
            using (this.sciChart.SuspendUpdates())
            {
            }
        }
    }
}
