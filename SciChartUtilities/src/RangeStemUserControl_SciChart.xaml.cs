/*
 * A WPF user control that draws up to four ranged objects on a SciChart surface. Each object gets
 * a two-point stem series placed at its median range and a two-point column series placed at its
 * true range, plus a text label. DisplayData rebuilds all of these from a list of RangeData and
 * tracks the largest signal rate. refreshAxes then sets the visible axis ranges and raises
 * PropertyChanged so the bound AutoScaling and TickFormatting values are read again. The
 * constructor must run InitializeComponent before the two initialisers, because both use elements
 * declared in the XAML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using API;
using SciChart.Charting;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using SensorModel;
using Utilities;

namespace SciChartUtilities
{
    //
    //  Description:
    //      Plot Presentation and Event Handling
    //
    public partial class RangeStemUserControl_SciChart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered as a tunnelling routed event owned by this control type.
        /// </summary>
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent
            (
            "RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(RangeStemUserControl_SciChart)
            );

    #region init
        //
        //  Description:
        //      constructor
        //
        public RangeStemUserControl_SciChart()
        {
            // The sensor system has to be assigned first, because the settings below and
            // initialiseGraphs both read from it.
            m_sensorSystem = SensorSystem.GetSensorSystem();

            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());

            m_generalSettings = m_sensorSystem.generalSettings();
            m_rangeSettings = m_sensorSystem.rangeSettings();

            // Creates the XAML-named elements: sciChart, RenderableSeries0-3, ColumnSeries0-3 and
            // object1Text-object4Text. initialiseGraphs and InitialiseListTips dereference them,
            // so they must come after this call.
            InitializeComponent();

            initialiseGraphs();

            //// For bindings
            this.DataContext = this;

            // The label list is built in object order, so label i belongs to series i in
            // DisplayData.
            InitialiseListTips();

        }   //  RangeStemUserControl_SciChart()

        //
        //  Description:
        //      load display parameters when window is created
        //
        public void loaded(object sender, RoutedEventArgs e)
        {
            // On load this raises ApplicationOnline and applies the axis ranges from the current
            // settings.
            refreshDisplay();
        }   //  loaded()

       
        //
        //  Description:
        //      Initialise the plot visuals
        //
        private void initialiseGraphs()
        {

            // Used only as the initial capacity of the column series.
            int displaySamples = m_sensorSystem.DisplaySamplesSetting.getVal();
            //
            //  series plots
            //
            m_rangeRatePlotData = new XyDataSeries<float, float>[4];

            // FifoCapacity 2 keeps at most two points per series. DisplayData clears each series
            // and then appends exactly two points, which is one stem: a base and a tip.
            m_rangeRatePlotData[0] = new XyDataSeries<float, float>(0)
            {
                SeriesName = "Obj1",
                FifoCapacity = 2
            };

            m_rangeRatePlotData[1] = new XyDataSeries<float, float>(0)
            {
                SeriesName = "Obj2",
                FifoCapacity = 2
            };

            m_rangeRatePlotData[2] = new XyDataSeries<float, float>(0)
            {
                SeriesName = "Obj3",
                FifoCapacity = 2
            };

            m_rangeRatePlotData[3] = new XyDataSeries<float, float>(0)
            {
                SeriesName = "Obj4",
                FifoCapacity = 2
            };

            // Index i of m_rangeRatePlotData drives RenderableSeriesi, and the same index is used
            // for the column series and labels.
            RenderableSeries0.DataSeries = m_rangeRatePlotData[0];
            RenderableSeries1.DataSeries = m_rangeRatePlotData[1];
            RenderableSeries2.DataSeries = m_rangeRatePlotData[2];
            RenderableSeries3.DataSeries = m_rangeRatePlotData[3];

            // Tells each series not to require X values to be appended in ascending order.
            RenderableSeries0.DataSeries.AcceptsUnsortedData = true;
            RenderableSeries1.DataSeries.AcceptsUnsortedData = true;
            RenderableSeries2.DataSeries.AcceptsUnsortedData = true;
            RenderableSeries3.DataSeries.AcceptsUnsortedData = true;

            //
            //  Additional plots
            //
            m_additionalPlotData = new XyDataSeries<float, float>[4];

            // Column series for the same four objects, also capped at two points: a hidden
            // placeholder and the visible column.
            m_additionalPlotData[0] = new XyDataSeries<float, float>(displaySamples)
            {
                SeriesName = "Obj1",
                FifoCapacity = 2
            };

            m_additionalPlotData[1] = new XyDataSeries<float, float>(displaySamples)
            {
                SeriesName = "Obj2",
                FifoCapacity = 2
            };

            m_additionalPlotData[2] = new XyDataSeries<float, float>(displaySamples)
            {
                SeriesName = "Obj3",
                FifoCapacity = 2
            };

            m_additionalPlotData[3] = new XyDataSeries<float, float>(displaySamples)
            {
                SeriesName = "Obj4",
                FifoCapacity = 2
            };

            // Binds each column renderable to its matching data series by index.
            ColumnSeries0.DataSeries = m_additionalPlotData[0];
            ColumnSeries1.DataSeries = m_additionalPlotData[1];
            ColumnSeries2.DataSeries = m_additionalPlotData[2];
            ColumnSeries3.DataSeries = m_additionalPlotData[3];
        }

        /// <summary>
        /// The list must hold four entries, the same length as the series arrays, because
        /// DisplayData and its clearing loop index all three by the same i.
        /// </summary>
        public void InitialiseListTips()
        {
            m_listToolTip = new List<TextAnnotation>();
            m_listToolTip.Add(object1Text);
            m_listToolTip.Add(object2Text);
            m_listToolTip.Add(object3Text);
            m_listToolTip.Add(object4Text);
        }
    #endregion init

    #region Display

        //
        //  Description:
        //      Display range and signal rate data
        //
        public void DisplayData(ref List<RangeData> rangeData, int objectCount)
        {
            try
            {
                // These locals are reused for every object i, not only the first object.
                float obj1Distance;
                float obj1Range;
                float obj1RangeMin = 0.0f;
                float obj1RangeMax = 0.0f;
                float obj1SignalRate;

                // The auto-scale maximum starts at the setting's default, so valid objects can
                // only raise it above that value.
                m_maxSignalRateAutoScale_mcps = m_generalSettings.SignalRateStemMax.Default;

                // objectCount must not exceed 4 or the count of rangeData, otherwise indexing
                // throws and the catch below reports it. Slots at or beyond objectCount are
                // cleared after this loop, and their labels are hidden.
                for (int i = 0; i < objectCount; i++)
                {
                    // Clear the series data before we start
                    m_rangeRatePlotData[i].Clear();
                    m_additionalPlotData[i].Clear();

                    // Only objects with status 0 are drawn. Any other status leaves both series
                    // empty after the Clear and hides the label.
                    if (rangeData[i].status == 0)
                    {
                        obj1Distance = rangeData[i].trueRange_cm;
                        obj1SignalRate = rangeData[i].signalRate_Mcps;
                        obj1RangeMax = rangeData[i].trueRangeMax_cm;
                        obj1RangeMin = rangeData[i].trueRangeMin_cm;
                        // Width is max minus min. If max is below min, for example min 100 and max
                        // 96 giving -4, the width becomes cDefaultWidth_cm (2).
                        obj1Range = obj1RangeMax - obj1RangeMin;

                        if (obj1Range < 0.0f)
                        {
                            obj1Range = cDefaultWidth_cm;
                        }

                        // Stem base: X is the median range and Y is 0.
                        m_rangeRatePlotData[i].Append(rangeData[i].trueRangeMedian_cm, 0.0f);

                        // Zero-height point at distance minus width. For example, distance 100
                        // with min 95 and max 105 gives width 10 and a placeholder at X 90.
                        m_additionalPlotData[i].Append(obj1Distance - obj1Range, 0);  // Hidden place holder

                        // With additional info shown, the column rises to the signal rate;
                        // otherwise it stays at zero height.
                        if (m_generalSettings.ShowAdditionalInfo.getVal())
                        {
                            m_additionalPlotData[i].Append(obj1Distance, obj1SignalRate);
                        }
                        else
                        {
                            m_additionalPlotData[i].Append(obj1Distance, 0.0f);
                        }

                        // If the median lies outside [min, max], the stem tip stays at Y 0, so the
                        // stem collapses to zero height.
                        if ((rangeData[i].trueRangeMedian_cm < rangeData[i].trueRangeMin_cm) ||
                            (rangeData[i].trueRangeMedian_cm > rangeData[i].trueRangeMax_cm))
                        {
                            m_rangeRatePlotData[i].Append(rangeData[i].trueRangeMedian_cm, 0.0f);
                        }
                        else
                        {
                            // With additional info shown, the stem is drawn at 1.2 times the
                            // signal rate. For example, a rate of 5 Mcps gives a stem 6 high next
                            // to a column 5 high.
                            float signalMultiplier = 1.0f;

                            if (m_generalSettings.ShowAdditionalInfo.getVal())
                            {
                                signalMultiplier = 1.2f;    //  Display slightly taller if showing additional information
                            }

                            m_rangeRatePlotData[i].Append(rangeData[i].trueRangeMedian_cm, (obj1SignalRate * signalMultiplier));
                        }

                        // The running maximum uses the raw signal rate, not the multiplied stem
                        // height.
                        if (m_maxSignalRateAutoScale_mcps < obj1SignalRate)
                        {
                            m_maxSignalRateAutoScale_mcps = obj1SignalRate;
                        }

                        if (m_generalSettings.ShowAdditionalInfo.getVal())
                        {
                            if (MultiZoneRanging)
                            {
                                // In multi-zone mode the label shows true range and signal rate.
                                // In the other branch it shows min, trueRange_cm (labelled Med)
                                // and max.
                                m_listToolTip[i].Text = String.Format("{0:0.0}cm\n{1:0.00}Mcps", obj1Distance, obj1SignalRate);
                            }
                            else
                            {
                                m_listToolTip[i].Text = String.Format("Min:{0:0.0}, Med:{1:0.0}, Max:{2:0.0}\nSig:{3:0.00}",
                                                rangeData[i].trueRangeMin_cm, obj1Distance, rangeData[i].trueRangeMax_cm, obj1SignalRate);
                            }

                            m_listToolTip[i].Visibility = Visibility.Visible;
                            // The label is anchored past the column at distance plus width, at the
                            // signal-rate height. For example, 100 plus 10 puts it at X 110.
                            m_listToolTip[i].X1 = obj1Distance + obj1Range;
                            m_listToolTip[i].Y1 = obj1SignalRate;
                        }
                        else
                        {
                            m_listToolTip[i].Visibility = Visibility.Hidden;
                            m_listToolTip[i].Text = "";
                        }
                    }
                    else
                    {
                        m_listToolTip[i].Text = "";
                        m_listToolTip[i].Visibility = Visibility.Hidden;
                    }
                }

                // Empties the slots from objectCount up to four and hides their labels, so objects
                // from the previous frame do not linger.
                for (int i = objectCount; i < m_rangeRatePlotData.Length; i++)
                {
                    m_rangeRatePlotData[i].Clear();
                    m_additionalPlotData[i].Clear();
                    m_listToolTip[i].Text = "";
                    m_listToolTip[i].Visibility = Visibility.Hidden;
                }

                // Adds 0.5 Mcps of headroom above the tallest signal rate. For example, a rate of
                // 3.2 gives an axis maximum of 3.7.
                m_maxSignalRateAutoScale_mcps += 0.5;

                // When the user override is on, the user's level replaces the auto-scaled value.
                // refreshAxes checks the same flag.
                if (m_generalSettings.SignalRateStemMax.OverrideDflt)
                {//  automatically scale signal rate only if below a certain level
                    //  otherwise use user-defined level
                    m_maxSignalRateAutoScale_mcps = m_generalSettings.SignalRateStemMax.getVal();
                }

                // Runs inside the try block, so an axis error is reported the same way as a data
                // error.
                refreshAxes();
            }
            catch (Exception ex)
            {
                // Any exception, including an index beyond the four slots or past the end of
                // rangeData, is reported in a message box. Series already handled in this call
                // keep their new data.
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + ex.Message);
            }

        }   //  DisplayData()

        /// <summary>
        /// Each get returns a new delegate wrapping refresh. The setter discards any value assigned
        /// to it.
        /// </summary>
        public RoutedEventHandler RefreshHandler
        {
            get
            {
                return new RoutedEventHandler(refresh);
            }

            set
            {
            }
        }

        //
        //  Description:
        //      Refresh the application display (used when switching between displays)
        //
        public void refresh(Object sender, RoutedEventArgs e)
        {
            refreshDisplay();
        }   //  refresh()

        //
        //  Description:
        //      Adjust chart axes
        //
        private void refreshAxes()
        {
            // Starts from the user-set values. The Y maximum is replaced below when auto-scaling
            // is on.
            double maxSignalRate = m_generalSettings.SignalRateStemMax.getVal();
            double maxRange = m_generalSettings.RangeDisplayMax.getVal();
            double minRange = m_generalSettings.RangeDisplayMin.getVal();
            bool updateAxisRanges = false;

            if (m_generalSettings.SignalRateStemMax.OverrideDflt == false)
            {   //  autoscale
                // Holds 0 until DisplayData has run once.
                maxSignalRate = m_maxSignalRateAutoScale_mcps;
            }

            //  update displayed axes only if required
            if( (sciChart.YAxis.VisibleRange.Max.CompareTo(maxSignalRate) != 0) || 
                (sciChart.XAxis.VisibleRange.Min.CompareTo(minRange) != 0) ||
                (sciChart.XAxis.VisibleRange.Max.CompareTo(maxRange) != 0)
                )
            {
                // Set only if the Y maximum or either X bound differs from what is shown. The Y
                // minimum is not compared, so a change to it alone does not trigger an update.
                updateAxisRanges = true;
            }

            if (updateAxisRanges)
            {
                // The Y axis lower bound comes from m_signalRateMin_Mcps, which starts at
                // cSignalRateMcpsMin (0).
                sciChart.YAxis.VisibleRange = new DoubleRange(m_signalRateMin_Mcps, maxSignalRate);
                sciChart.XAxis.VisibleRange = new DoubleRange(minRange, maxRange);
            }

            //  Update axis info
            OnPropertyChanged("AutoScaling");
            // Raised on every call, whether or not the ranges changed, so bound axis formatting
            // always re-reads these values.
            OnPropertyChanged("TickFormatting");
        }   //  refreshAxes()

        //
        //  Description:
        //      Indicates whether plot y-axis is automatically scaled or not
        // 
        public bool AutoScaling
        {
            get
            {
                // True when the user override is off. The setter ignores any value assigned to it.
                return !m_generalSettings.SignalRateStemMax.OverrideDflt;
            }

            set
            {
            }
        }   //  AutoScaling

        //
        //  Description:
        //      Determine tick formatting on y-axis labels
        //      "0.#" indicates one decimal place
        //      "0.###" indicates three decimal places
        //
        public string TickFormatting //  tick label format
        {
            get
            {
                // Auto-scaled axes show at most one decimal place. A user-set maximum shows up to
                // three, so small fixed ranges still get distinct labels.
                if (AutoScaling)
                {   //  tick labels to one decimal place
                    return "0.#";
                }
                else
                {
                    return "0.###";
                }
            }
        }   //  tick labels in Y-axis

        //
        //  Description:
        //      Get/Set the header name for the plot
        //
        public String Header
        {
            get
            {
                return m_plotHeader;
            }
            set
            {
                m_plotHeader = value;
            }
        }   //  Header

        //
        //  Description:
        //      Indicates whether sensor board detected during start-up
        //      To indicate an online application
        //
        public bool ApplicationOnline
        {
            get
            {
                // Reports offline when no sensor system is present, as well as when the sensor
                // system says it is offline.
                bool status = false;

                if (m_sensorSystem != null)
                {
                    status = !m_sensorSystem.Offline;
                }

                return status;
            }

            set
            {
            }
        }   //  ApplicationOnline

        //
        //  Description:
        //       Get/Set whether currently ranging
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
        }   //  Ranging

        //
        //  Description:
        //       Refresh plot to reflect a change is operating parameters
        //
        public void refreshDisplay()
        {
            // Notifies bindings of the online state, then reapplies the axis ranges.
            OnPropertyChanged("ApplicationOnline");
            refreshAxes();
        }   //  refreshDisplay()

        //
        //  Description:
        //      Clear plots
        //
        public void reset()
        {
            // The loop bound comes from MaxObjectsPerRoi while each array holds four series, so
            // this relies on that count being at most four. The labels are left as they are.
            for (int i = 0; i < (int)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi; i++)
            {
                m_rangeRatePlotData[i].Clear();
                m_additionalPlotData[i].Clear();
            }
        }   //  reset()
    #endregion Display

    #region property

        //
        //  Description:
        //      Determines currently active ranging plotter.
        //      No single measurement mode for this class.
        //
        public bool MultiZoneRanging
        {
            get
            {
                // Read from the range settings on every access, so a mode change shows up in the
                // next DisplayData label.
                return m_rangeSettings.RangingMode.getVal() == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone;
            }   //  MultiZoneRanging()
        }   //  MultiZoneRanging
    #endregion property

    #region fields
        private const int cDataFilterSamples = 5;
        private const int cMilliSecsPerSec = 1000;
        private const float cSignalRateMcpsMax = 20.0f;
        private const float cSignalRateMcpsMin = 0.0f;
        private const float cMmPerCm = 10.0f;
        /// <summary>
        /// Column width used by DisplayData when an object's max range is below its min.
        /// </summary>
        private const float cDefaultWidth_cm = 2.0f;

        #region instances
            private PropertyChangedEventHandler m_propertyChanged; 
            private API.RangeData m_rangeData = new API.RangeData();
            private SensorSystem m_sensorSystem;
            private DebugLog m_debugLog;
            private GeneralSettings m_generalSettings;
            private RangeSettings m_rangeSettings;
        #endregion instances

        #region variables
            private string m_plotHeader;
            /// <summary>
            /// Written by DisplayData and read by refreshAxes when auto-scaling is on.
            /// </summary>
            private double m_maxSignalRateAutoScale_mcps;
            private bool m_ranging = false;
            /// <summary>
            /// Lower bound of the Y axis, set in refreshAxes.
            /// </summary>
            private float m_signalRateMin_Mcps = cSignalRateMcpsMin;
            /// <summary>
            /// Four stem series, one per object slot. Each is rebuilt on every DisplayData call.
            /// </summary>
            private XyDataSeries<float, float>[] m_rangeRatePlotData;    
            private XyDataSeries<float, float>[] m_additionalPlotData;
            /// <summary>
            /// Text labels in object order, aligned by index with both series arrays.
            /// </summary>
            private List<TextAnnotation> m_listToolTip;
        #endregion variables

        #region constants
            /// <summary>
            /// Explicit accessors store subscribers in m_propertyChanged, which OnPropertyChanged
            /// invokes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    m_propertyChanged += value;
                }
                remove
                {
                    m_propertyChanged -= value;
                }
            }
            private System.Windows.Media.SolidColorBrush m_rangePlotterColour = System.Windows.Media.Brushes.Azure;
        #endregion constants

    #endregion fields

        #region utility
            //
            //  Description:
            //     Raise an event when a variable has changed/
            //     Lead to an update of dependent plots or text-boxes
            //
            private void OnPropertyChanged(string name)
            {
                // The handler is copied to a local first, so the null check and the call see the
                // same delegate even if a subscriber is removed in between.
                PropertyChangedEventHandler propertyChanged = this.m_propertyChanged;

                if (propertyChanged != null)
                    propertyChanged(this, new PropertyChangedEventArgs(name));
            }   //  OnPropertyChanged()
        #endregion utility
    }   //  RangeStemUserControl_SciChart
}   //  SciChartUtilities
