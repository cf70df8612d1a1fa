/*
 * Hosts the multi-zone ranging tab and keeps its child views (control panel, 3D depth map, mesh
 * grid, heat map and a grid of per-ROI range charts) in step with the sensor's range settings.
 * Settings are read from the shared sensor system, and the display mode chosen in them decides
 * which view receives each batch of range data passed to displayData. Refreshes travel two ways:
 * bound properties are re-read through PropertyChanged, and tunnelling routed events carry refresh
 * and online notices down to the children registered in the constructor. User input from the
 * control panel comes back through userInputAction, which re-reads settings, may rebuild the ROI
 * array grid, and then raises a refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.ComponentModel;
using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using static API.VL53L1_DeviceParameters;
using SensorModel;
using GuiUtilities;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Linq;
using Utilities;
using Microsoft.Win32;
using SciChartUtilities;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;

namespace EwokEVK
{
    public partial class MultiZoneRangingTabUserControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region PrivateVariables

        const int cSignalRateUpperMax = 100;
        const int cSignalRateUpperMin = 20;
        const int cSignalRateUpperDflt = 80;

        const int cSignalRateLowerMax = 1;
        const int cSignalRateLowerMin = 0;
        const int cSignalRateLowerDflt = 0;

        const int cRangeUpperMax = 1500;
        const int cRangeUpperMin = 50;
        const int cRangeUpperDflt = 750;

        const int cRangeLowerMax = 10;
        const int cRangeLowerMin = 0;
        const int cRangeLowerDflt = 0;

        const int cMinInterMeasPeriodForChecks = 100;

        // Instantiate the wait lock

        private static readonly object m_locker = new object();

        // RoutedEvents
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MultiZoneRangingTabUserControl));
        /// <summary>
        /// Refresh and online events tunnel, so they reach handlers registered on this control
        /// before its children; resize and user-input events bubble up to ancestors.
        /// </summary>
        public static readonly RoutedEvent ResizeDataDisplayEvent = EventManager.RegisterRoutedEvent("ResizeDataDisplay", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiZoneRangingTabUserControl));
        public static readonly RoutedEvent OnlineEvent = EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MultiZoneRangingTabUserControl));
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiZoneRangingTabUserControl));

        /// <summary>
        /// Lets loaded skip the first Loaded event, when the constructor has just set everything
        /// up, and do its work only on later loads.
        /// </summary>
        bool m_firstTime = true;
        const String cStdErrMsg = "\nPlease re-connect the device and restart this application.";
        /// <summary>
        /// Backing delegate for PropertyChanged; its add and remove accessors lock on this instance
        /// so subscriptions from several threads are not lost.
        /// </summary>
        PropertyChangedEventHandler propertyChangedEvent;
        /// <summary>
        /// Holds RangeData.MaxObjects entries from construction on; the TrueRangeText getters read
        /// indexes 0 to 3, so the list must hold at least four.
        /// </summary>
        List<RangeData> m_rangeData = new List<RangeData>();

        bool m_rangeError = false;
        float m_signalRate = 0;
        float m_dmax_cm = 0;
        bool m_ranging = false;
        bool m_developerMode = false;
        SolidColorBrush m_deviceSelectColour = Brushes.Azure;
        bool m_customRoi = false;
        /// <summary>
        /// Together with m_customRoi, records the layout last built by createArrayDisplay so the
        /// chart grid is rebuilt only when the ROI layout actually changes.
        /// </summary>
        int m_oldRoiCount = 0;

        // API data

        private SensorSystem m_sensorSystem;
        /// <summary>
        /// Range settings are fetched from the sensor system in the constructor and fetched again
        /// in setOnline when the device comes online, so every display-mode property reads that
        /// object.
        /// </summary>
        private RangeSettings m_rangeSettings;
        private GeneralSettings m_generalSettings;

        public delegate void NextPrimeDelegate();

        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                propertyChangedEvent += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                propertyChangedEvent -= value;
            }
        }

        private void OnPropertyChanged(string name)
        {
            // Raises the event only if there are subscribers; a name matching no bound property
            // has no effect.
            if (propertyChangedEvent != null)
            {
                propertyChangedEvent(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        // Constructor
        public MultiZoneRangingTabUserControl()
        {
            // Creates the placeholder entries before anything else, so the range text getters can
            // index the list even when running in the designer.
            for (int i = 0; i < RangeData.MaxObjects; i++)
            {
                m_rangeData.Add(new RangeData());
            }

            // In the designer no sensor system is fetched and InitializeComponent is not called,
            // so the child controls and settings stay null there.
            if (!GuiUtility.IsInDesignerMode)
            {
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_rangeSettings = m_sensorSystem.rangeSettings();
                m_generalSettings = m_sensorSystem.generalSettings();

                InitializeComponent();
                // Control panel input is routed to userInputAction, which refreshes settings and
                // the views after each change.
                ctrlpanel.UserInputAction += new RoutedEventHandler(userInputAction);
                initialiseApiControls();
                this.DataContext = this;

                // Refresh events raised on this control are delivered to the zone, mesh and
                // control panel views; each ROI chart adds its own handler when createArrayDisplay
                // builds it.
                this.AddHandler(OnlineEvent, new RoutedEventHandler(ctrlpanel.OnlineHandler));
                this.AddHandler(RefreshEvent, new RoutedEventHandler(zonedisplay.RefreshHandler));
                this.AddHandler(RefreshEvent, new RoutedEventHandler(meshdisplay.RefreshHandler));
                this.AddHandler(RefreshEvent, new RoutedEventHandler(ctrlpanel.RefreshHandler));
                ctrlpanel.MultiZone = true;
            }
        }

        private void initialiseApiControls()
        {
        }

        public string TrueRangeText1
        {
            get
            {
                string trueRangeText = "NO TGT";

                // A status of 0 shows the range rounded to whole centimetres, for example 123.6
                // gives "124"; a value above 4000 or NaN still gives "NO TGT", as does any nonzero
                // status.
                if (m_rangeData[0].status == 0)
                {
                    trueRangeText = m_rangeData[0].trueRange_cm.ToString("0");
                    if (m_rangeData[0].trueRange_cm > 4000.0 || float.IsNaN(m_rangeData[0].trueRange_cm))
                    {
                        trueRangeText = "NO TGT";
                    }
                }

                return trueRangeText;
            }
            set
            {
            }
        }

        public string TrueRangeText2
        {
            get
            {
                string trueRangeText = "NO TGT";

                if (m_rangeData[1].status == 0)
                {
                    trueRangeText = m_rangeData[1].trueRange_cm.ToString("0");
                    if (m_rangeData[1].trueRange_cm > 4000.0 || float.IsNaN(m_rangeData[1].trueRange_cm))
                    {
                        trueRangeText = "NO TGT";
                    }
                }

                return trueRangeText;
            }
            set
            {
            }
        }

        public string TrueRangeText3
        {
            get
            {
                string trueRangeText = "NO TGT";

                if (m_rangeData[2].status == 0)
                {
                    trueRangeText = m_rangeData[2].trueRange_cm.ToString("0");
                    if (m_rangeData[2].trueRange_cm > 4000.0 || float.IsNaN(m_rangeData[2].trueRange_cm))
                    {
                        trueRangeText = "NO TGT";
                    }
                }

                return trueRangeText;
            }
            set
            {
            }
        }

        public string TrueRangeText4
        {
            get
            {
                string trueRangeText = "NO TGT";

                if (m_rangeData[3].status == 0)
                {
                    trueRangeText = m_rangeData[3].trueRange_cm.ToString("0");
                    if (m_rangeData[3].trueRange_cm > 4000.0 || float.IsNaN(m_rangeData[3].trueRange_cm))
                    {
                        trueRangeText = "NO TGT";
                    }
                }

                return trueRangeText;
            }
            set
            {
            }
        }

        /// <summary>
        /// Two decimal places, for example a rate of 1.5 shows as "1.50".
        /// </summary>
        public string SignalRateText
        {
            get
            {
                return m_signalRate.ToString("0.00");
            }
            set
            {
            }
        }

        public string DMaxText
        {
            get
            {
                string dmaxText = "-";

                // Shows "-" while a range error is flagged, otherwise DMax to one decimal place,
                // for example 52.34 gives "52.3".
                if (!m_rangeError)
                    dmaxText = m_dmax_cm.ToString("0.0");

                return dmaxText;
            }
            set
            {
            }
        }

        // Events

        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!GuiUtility.IsInDesignerMode)
                {
                    // The first load only clears the flag; each later load, such as the tab being
                    // shown again, reapplies modes and refreshes.
                    if (m_firstTime)
                    {
                        m_firstTime = false;
                    }
                    else
                    {
                        // Multi-zone mode and strongest-target output are written only while a
                        // device is connected.
                        if (ApplicationOnline)
                        {
                            m_rangeSettings.RangingMode.setVal(RangingMode.MultiZone);
                            m_rangeSettings.OutputMode.setVal(OutputMode.Strongest);
                        }

                        // The ROI array view is kept only for the fixed 2x2, 3x3 and 4x4 layouts;
                        // for any other ROI mode an array display setting is switched to the heat
                        // map before the views refresh.
                        switch (m_rangeSettings.RoiMode.getVal())
                        {
                            case RoiMode.Roi2x2:
                            case RoiMode.Roi3x3:
                            case RoiMode.Roi4x4:
                                break;
                            default:
                                // set mode to heat map if in array mode
                                if (m_rangeSettings.Opm3Display.getVal() == Mode3Display.RoiArray)
                                    m_rangeSettings.Opm3Display.setVal(Mode3Display.HeatMap);
                                break;
                        }

                        refreshRangeDisplay();
                        refreshData();
                        refreshSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reloading is reported in a message box and not rethrown, so
                // the tab still shows.
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        public bool Ranging
        {
            private get
            {
                // The getter reads the zone display's state, while the setter also updates the
                // mesh display and the m_ranging field behind NotRanging.
                return zonedisplay.Ranging;
            }
            set
            {
                zonedisplay.Ranging = value;
                meshdisplay.Ranging = value;
                m_ranging = value;
                // Only NotRanging is announced, so bindings to it (for example enabling controls
                // while stopped) update.
                OnPropertyChanged("NotRanging");
            }
        }

        public bool NotRanging
        {
            get
            {
                return !m_ranging;
            }
            set { }
        }

        public void start()
        {
            zonedisplay.start();
            meshdisplay.start();
            ctrlpanel.start();
            heatmap.start();
        }

        public void resume()
        {
            zonedisplay.resume();
            meshdisplay.resume();
            ctrlpanel.resume();
            heatmap.resume();
        }

        public void stop()
        {
            zonedisplay.stop();
            meshdisplay.stop();
            ctrlpanel.stop();
            heatmap.stop();

            // refresh on stop
            RoutedEventArgs refreshArgs = new RoutedEventArgs(RefreshEvent);
            // The tunnelling refresh lets every registered child redraw its final state after
            // acquisition stops.
            this.RaiseEvent(refreshArgs);
        }

        public void reset()
        {
            zonedisplay.reset();
            meshdisplay.reset();
            ctrlpanel.reset();

            // ROI charts exist only after createArrayDisplay has built them; with no charts the
            // loop does nothing.
            IEnumerable<RangeStemUserControl_SciChart> childCtrls = arraydisplay.Children.OfType<RangeStemUserControl_SciChart>();
            foreach (RangeStemUserControl_SciChart ctrl in childCtrls)
            {
                ctrl.reset();
            }
        }

        public void refreshRangeDisplay()
        {
            // Re-announcing DeveloperMode makes bindings to it re-read before the child views
            // redraw.
            OnPropertyChanged("DeveloperMode");
            meshdisplay.refreshDisplay();
            zonedisplay.refreshDisplay();
            ctrlpanel.refreshDisplay();
            ctrlpanel.refreshSettings();
        }

        public void refreshSettings()
        {
            // Bindings that decide which view is visible are re-read first, then only the view for
            // the current display mode is refreshed; the array view is rebuilt by
            // createArrayDisplay when its layout changed.
            OnPropertyChanged("MeshDisplay");
            OnPropertyChanged("DepthMap3D");
            OnPropertyChanged("MeshGrid3D");
            OnPropertyChanged("ArrayDisplay");
            OnPropertyChanged("HeatMap");

            if (ZoneDisplay)
            {
            }
            else if (ArrayDisplay)
            {
                createArrayDisplay();

                IEnumerable<SPADAdjustUserControl> childCtrls = arraydisplay.Children.OfType<SPADAdjustUserControl>();
                foreach (SPADAdjustUserControl ctrl in childCtrls)
                {
                    ctrl.refreshDisplay();
                }
            }
            else if (HeatMap)
            {
                heatmap.refreshDisplay();
            }
        }

        public void displayData(ref List<RangeData> rangeData, float freq, float displayFreq, bool refreshDisplay)
        {
            try
            {
                // Nothing is drawn when refreshDisplay is false; otherwise the control panel
                // always gets the data and exactly one view gets it, chosen by the display mode.
                if (refreshDisplay)
                {
                    ctrlpanel.displayData(ref rangeData, freq, displayFreq, true);

                    if (DepthMap3D)
                    {
                        zonedisplay.displayData(ref rangeData);
                    }
                    else if (MeshGrid3D)
                    {
                        meshdisplay.displayData(ref rangeData);
                    }
                    else if (ArrayDisplay)
                    {
                        // Each ROI chart takes its own consecutive slice of the data in the order
                        // the charts were added: with 4 objects per ROI, ROI_0 gets entries 0 to 3
                        // and ROI_1 gets 4 to 7. A list too short for all charts makes GetRange
                        // throw, which the catch below reports.
                        int roiIdx = 0;
                        IEnumerable<RangeStemUserControl_SciChart> childCtrls = arraydisplay.Children.OfType<RangeStemUserControl_SciChart>();
                        int objectsPerRoi = m_rangeSettings.ObjectsPerRoi;
                        foreach (RangeStemUserControl_SciChart ctrl in childCtrls)
                        {
                            List<RangeData> roiData = rangeData.GetRange(roiIdx, objectsPerRoi);
                            ctrl.DisplayData(ref roiData, objectsPerRoi);
                            roiIdx += objectsPerRoi;
                        }
                    }
                    else if (HeatMap)
                    {
                        heatmap.displayData(ref rangeData);
                    }

                    OnPropertyChanged("TrueRangeText1");
                    OnPropertyChanged("TrueRangeText2");
                    OnPropertyChanged("TrueRangeText3");
                    OnPropertyChanged("TrueRangeText4");
                    OnPropertyChanged("SignalRateText");
                }
            }
            catch (Exception ex)
            {
                // Errors are shown with this method's name and swallowed, so one bad batch does
                // not end ranging.
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + ex.Message);
            }
        }

        RangeStemUserControl_SciChart getStemCtrl(int row, int column)
        {
            // Cast throws if the grid holds any child that is not a range chart, and First throws
            // if no chart sits at the given row and column.
            return arraydisplay.Children.Cast<RangeStemUserControl_SciChart>().First(e => Grid.GetRow(e) == row && Grid.GetColumn(e) == column);
        }

        private void refreshConfigData(object sender, RoutedEventArgs e)
        {
            refreshData();
        }

        private void refreshData()
        {
            // Online state and chip bindings are re-read before the zone and heat map views
            // redraw.
            OnPropertyChanged("ApplicationOnline");
            OnPropertyChanged("NotTestChip");
            zonedisplay.refreshDisplay();
            heatmap.refreshDisplay();
        }

        // Utility methods
        private void rangeConfigure(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MsgBox msg = new MsgBox(SensorId.DeviceName + " Failure", "Ok", ex.Message, "Cancel");
                msg.ShowDialog();
            }
        }

        public event RoutedEventHandler ResizeDataDisplay
        {
            add
            {
                // Subscribing here attaches the handler to the routed resize event, so it runs
                // when resizeDataDisplay raises it on this control.
                this.AddHandler(ResizeDataDisplayEvent, value);
            }
            remove
            {
                this.RemoveHandler(ResizeDataDisplayEvent, value);
            }
        }

        public void resizeDataDisplay(object sender, RoutedEventArgs e)
        {
            // The resize event bubbles from this control up to its ancestors, which decide how to
            // relayout.
            RoutedEventArgs resizeDataDisplayArgs = new RoutedEventArgs(ResizeDataDisplayEvent);
            this.RaiseEvent(resizeDataDisplayArgs);
        }

        public RoutedEventHandler RefreshHandler
        {
            get
            {
                // Each read returns a new delegate around refresh, for a parent to attach to its
                // own events.
                return new RoutedEventHandler(refresh);
            }
            set { }
        }

        public void refresh(object sender, RoutedEventArgs e)
        {
            // Local displays are refreshed first, then the tunnelling refresh reaches the
            // registered child views.
            refreshRangeDisplay();

            RoutedEventArgs refreshArgs = new RoutedEventArgs(RefreshEvent);
            this.RaiseEvent(refreshArgs);
        }

        public bool DeveloperMode
        {
            get
            {
                return m_developerMode;
            }
            set
            {
                // Setting the value redraws the displays, which also re-announces DeveloperMode
                // through refreshRangeDisplay.
                m_developerMode = value;
                refreshRangeDisplay();
            }
        }

        public RoutedEventHandler DeveloperModeHandler
        {
            get
            {
                return new RoutedEventHandler(developerMode);
            }
            set { }
        }

        public void developerMode(object sender, RoutedEventArgs e)
        {
            // The event args must be BoolEventArgs; any other type throws InvalidCastException
            // here.
            BoolEventArgs args = (BoolEventArgs)e;
            m_developerMode = args.Enabled;
            // The flag is pushed to the control panel, and then DeveloperMode and its bindings are
            // re-read.
            ctrlpanel.DeveloperMode = m_developerMode;
            OnPropertyChanged("DeveloperMode");
        }

        public RoutedEventHandler OnlineHandler
        {
            get
            {
                return new RoutedEventHandler(setOnline);
            }
            set { }
        }

        public void setOnline(object sender, RoutedEventArgs e)
        {
            BoolEventArgs args = (BoolEventArgs)e;
            bool online = args.Enabled;

            // On coming online the range settings are fetched again so the display-mode properties
            // read the device's current object, then data and settings are refreshed.
            if (online)
            {
                m_rangeSettings = m_sensorSystem.rangeSettings();
                refreshData();
                initialiseApiControls();
                refreshSettings();
            }

            // The state is passed on in every case, including going offline, so the control panel
            // registered in the constructor sees each change.
            BoolEventArgs onlineArgs = new BoolEventArgs(OnlineEvent, online);
            this.RaiseEvent(onlineArgs);
        }

        public bool SpadMapAvailable
        {
            get
            {
                // SPAD map availability follows developer mode exactly.
                return m_developerMode;
            }
        }

        public bool ApplicationOnline
        {
            get
            {
                bool online = false;

                if (!m_sensorSystem.Offline)
                    online = true;

                return online;
            }
            set { }
        }

        public bool DepthMap3D
        {
            get
            {
                return m_rangeSettings.Opm3Display.getVal() == Mode3Display.DepthMap3D;
            }
            set { }
        }

        public bool MeshGrid3D
        {
            get
            {
                return m_rangeSettings.Opm3Display.getVal() == Mode3Display.MeshGrid3D;
            }
            set { }
        }

        public bool ZoneDisplay
        {
            get { return DepthMap3D || MeshGrid3D; }
        }

        public ScrollBarVisibility DisplayScrollBar
        {
            get 
            {
                // A scrollbar is shown only in the array or heat map modes with more than 36 ROIs,
                // more than a 6x6 grid: 49 ROIs gives Visible, 36 gives Disabled.
                ScrollBarVisibility scrollbarVis = ScrollBarVisibility.Disabled;
                if (!ZoneDisplay)
                    if (m_rangeSettings.RoiCount > 36)
                        scrollbarVis = ScrollBarVisibility.Visible;
                return scrollbarVis;
            }
            set { }
        }

        public bool ArrayDisplay
        {
            get
            {
                return m_rangeSettings.Opm3Display.getVal() == Mode3Display.RoiArray;
            }
        }

        public bool HeatMap
        {
            get
            {
                return m_rangeSettings.Opm3Display.getVal() == Mode3Display.HeatMap;
            }
        }

        public void suspendUpdates()
        {
            zonedisplay.suspendUpdates();
            meshdisplay.suspendUpdates();
        }

        private void userInputAction(object sender, RoutedEventArgs e)
        {
            // The sender must be a UserControl; its Name picks the follow-up action, and settings
            // are refreshed first whatever the sender.
            string ctrlName = ((UserControl)sender).Name;
            refreshSettings();

            // The event args are taken as StringEventArgs for these senders, so another args type
            // throws InvalidCastException.
            if (ctrlName == "rangedata")
            {
                StringEventArgs args = (StringEventArgs)e;

                if (args.Msg == "roiselect")
                {
                    // delay to allow api to refresh
                    Thread.Sleep(200);
                }
                else if (args.Msg == "maxdisplayrange")
                {
                    // A change of maximum display range needs both 3D views to redraw with the new
                    // scale.
                    zonedisplay.refreshDisplay();
                    meshdisplay.refreshDisplay();
                }
            }

            if (ctrlName == "ctrlpanel")
            {
                StringEventArgs args = (StringEventArgs)e;

                if (args.Msg == "roiselect")
                {
                    // A new ROI selection can change the grid size, so a resize request bubbles up
                    // to the parent.
                    resizeDataDisplay(this, e);
                }
            }

            // refresh on user input
            RoutedEventArgs refreshArgs = new RoutedEventArgs(RefreshEvent);
            // Every input ends with a tunnelling refresh, whichever control sent it.
            this.RaiseEvent(refreshArgs);
        }

        private void createArrayDisplay()
        {
            // Builds or keeps the ROI chart grid that displayData fills in array mode.
            RoiMode roiMode = m_rangeSettings.RoiMode.getVal();
            // Each fixed mode maps to a chart grid of its zone width: 2x2 gives 2, 3x3 gives
            // 3, 4x4 gives 4. An unlisted mode keeps the default of 2.
            int dim = 2;
            // Set only when the layout has changed, so repeated calls with the same ROI setup keep
            // the existing charts and their data.
            bool createdisplay = false;
            switch (roiMode)
            {
                case RoiMode.Roi2x2:
                    dim = 2;
                    break;
                case RoiMode.Roi3x3:
                    dim = 3;
                    break;
                case RoiMode.Roi4x4:
                    dim = 4;
                    break;
                case RoiMode.RoiCustom:
                    // A custom layout uses the square root of the ROI count, rounded down: 16 ROIs
                    // gives 4, and 20 ROIs also gives 4, so only 16 charts are built.
                    dim = (int)Math.Sqrt(m_rangeSettings.RoiCount);
                    break;
            }
            
            if (roiMode == RoiMode.RoiCustom)
            {
                // In custom mode the grid is rebuilt on switching into custom mode or when the
                // number of entries in the ROI list differs from the last build.
                if (!m_customRoi || m_oldRoiCount != m_rangeSettings.RoiList.Count)
                {
                    createdisplay = true;
                    m_oldRoiCount = m_rangeSettings.RoiList.Count;
                    m_customRoi = true;
                }
            }
            else if (arraydisplay.ColumnDefinitions.Count != dim || m_customRoi == true)
            {
                createdisplay = true;
                m_oldRoiCount = 0;
                m_customRoi = false;
            }

            if (createdisplay)
            {
                // All old charts and rows and columns are removed before the new grid is laid out.
                arraydisplay.Children.Clear();
                arraydisplay.ColumnDefinitions.Clear();
                arraydisplay.RowDefinitions.Clear();

                for (int idx = 0; idx < dim; idx++)
                {
                    ColumnDefinition coldef = new ColumnDefinition();
                    // Star sizing gives each column, and below each row, an equal share of the
                    // space.
                    coldef.Width = new System.Windows.GridLength(1, GridUnitType.Star);
                    arraydisplay.ColumnDefinitions.Add(coldef);
                }

                for (int idx = 0; idx < dim; idx++)
                {
                    RowDefinition rowdef = new RowDefinition();
                    rowdef.Height = new System.Windows.GridLength(1, GridUnitType.Star);
                    arraydisplay.RowDefinitions.Add(rowdef);
                }

                int count = 0;
                for (int row = 0; row < dim; row++)
                {
                    // Columns are filled right to left within each row: with a width of 2, ROI_0
                    // goes to row 0 column 1, ROI_1 to row 0 column 0, ROI_2 to row 1 column 1 and
                    // ROI_3 to row 1 column 0.
                    for (int column = dim - 1; column >= 0 ; column--)
                    {
                        RangeStemUserControl_SciChart distogram = new RangeStemUserControl_SciChart();
                        distogram.Name = string.Format("ROI_{0}", count++);
                        distogram.Header = distogram.Name;
                        // Each new chart is added to this control's refresh event, so later
                        // refreshes reach it as well.
                        this.AddHandler(RefreshEvent, new RoutedEventHandler(distogram.RefreshHandler));
                        Grid.SetColumn(distogram, column);
                        Grid.SetRow(distogram, row);
                        arraydisplay.Children.Add(distogram);
                    }
                }
            }

            // update array scrollbar
            OnPropertyChanged("DisplayScrollBar");
        }
    }
}
