/*
 * Shows multi-object ranging results for up to four targets in a WPF tab, as text fields bound to
 * this control and through the child controls rangedisplay, ctrlpanel and rangestem. The
 * constructor takes the shared sensor system, debug log and settings objects, fills the range data
 * list and wires child input and routed events. Each sample enters through displayData, which
 * stores the list, turns readings above 5000 cm into NaN and passes the data to the children. The
 * bound properties then read m_rangeData entries 0 to 3. setOnline and the refresh handlers
 * re-read settings and re-raise routed events, which tunnel down to ctrlpanel and rangestem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using API;
using GuiUtilities;
using SciChartUtilities;
using System.Drawing;
using SensorModel;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for MultiObjRangingTabUserControl.xaml
    /// </summary>
    public partial class MultiObjRangingTabUserControl : UserControl, INotifyPropertyChanged
    {
        // Private members.
        private bool m_firstTime = true;
        private static readonly object m_locker = new object();
        /// <summary>
        /// Per-object results read by the bound text properties at indices 0 to 3, so it needs at
        /// least four entries. The constructor fills it with ObjectsPerRoi empty entries, and each
        /// displayData call replaces it.
        /// </summary>
        private List<RangeData> m_rangeData = new List<RangeData>();
        /// <summary>
        /// Nothing shown here sets this to true, so DMaxText formats m_dmax_cm while it stays
        /// false.
        /// </summary>
        private bool m_rangeError = false;
        private float m_signalRate = 0.0f;
        private float m_dmax_cm = 0.0f;
        /// <summary>
        /// Mirrors the value last given to the Ranging setter; NotRanging reads this field rather
        /// than rangedisplay.
        /// </summary>
        private bool m_ranging = false;
        /// <summary>
        /// Counts displayData calls that finished without throwing. The count is passed to
        /// rangedisplay with each sample, and reset() sets it back to 0.
        /// </summary>
        private int m_dataSampleCount = 0;
        private bool m_developerMode = false;
        private System.Windows.Media.SolidColorBrush m_deviceSelectColour = System.Windows.Media.Brushes.Azure;

        // Hardware interface.
        private SensorSystem m_sensorSystem;
        private RangeSettings m_rangeSettings;

        // Debug log.
        private Utilities.DebugLog m_debugLog;

        private GeneralSettings m_generalSettings;

    


        // Constants.
        private const int cSignalRateUpperMax = 100;
        private const int cSignalRateUpperMin = 20;
        private const int cSignalRateUpperDflt = 80;

        private const int cSignalRateLowerMax = 1;
        private const int cSignalRateLowerMin = 0;
        private const int cSignalRateLowerDflt = 0;

        private const int cRangeUpperMax = 1500;
        private const int cRangeUpperMin = 50;
        private const int cRangeUpperDflt = 750;

        private const int cRangeLowerMax = 10;
        private const int cRangeLowerMin = 0;
        private const int cRangeLowerDflt = 0;

        private const int cMinInterMeasPeriodForChecks = 100;
        // Standard string to be appended to any device error box messages.
        private const string cStdErrMsg = "\nPlease re-connect the device and restart this application.";

        // Public events
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MultiObjRangingTabUserControl));
        /// <summary>
        /// Bubbles up from this control; resizeDataDisplay raises it, and handlers come from the
        /// ResizeDataDisplay event accessors.
        /// </summary>
        public static readonly RoutedEvent ResizeDataDisplayEvent = EventManager.RegisterRoutedEvent("ResizeDataDisplay", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiObjRangingTabUserControl));
        /// <summary>
        /// Tunnelling event raised by setOnline. The constructor registers ctrlpanel.OnlineHandler
        /// for it on this control.
        /// </summary>
        public static readonly RoutedEvent OnlineEvent = EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MultiObjRangingTabUserControl));
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiObjRangingTabUserControl));

        public event RoutedEventHandler ResizeDataDisplay
        {
            // Stores handlers in the WPF routed-event table instead of a delegate field, so they
            // run when ResizeDataDisplayEvent is raised on this element.
            add { AddHandler(ResizeDataDisplayEvent, value); }
            remove { RemoveHandler(ResizeDataDisplayEvent, value); }
        }

        public delegate void NextPrimeDelegate();

        // Property changed data.
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String name)
        {
            // With no subscribers, for example before bindings attach, the notification is skipped
            // instead of throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiObjRangingTabUserControl"/> class.
        /// </summary>
        public MultiObjRangingTabUserControl()
        {
            // In the designer the whole body is skipped, so the settings fields stay null and no
            // child wiring happens.
            if (!GuiUtility.IsInDesignerMode)
            {
                // Retrieve singleton system objects.
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_debugLog = Utilities.DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utilities.Utility.methodName());
                m_rangeSettings = m_sensorSystem.rangeSettings();
                m_generalSettings = m_sensorSystem.generalSettings();
                // Create range data list.
                for (Int32 i = 0; i < m_rangeSettings.ObjectsPerRoi; i++)
                {
                    m_rangeData.Add(new RangeData());
                }

                // Initialize controls.
                InitializeComponent();

                // Initialise API controls.
                initialiseApiControls();
                // Input on these three settings controls and the control panel all goes to
                // userInputAction. The subscription is made here only once.
                signalratestemmax.UserInputEventHandler += userInputAction;
                rangemax.UserInputEventHandler += userInputAction;
                rangemin.UserInputEventHandler += userInputAction;
                // Any user change triggers refreshSettings, refreshRangeDisplay and a
                // RefreshEvent.
                ctrlpanel.UserInputAction += userInputAction;
                // Set binding source
                this.DataContext = this;
                // Set event handlers
                this.AddHandler(OnlineEvent, new RoutedEventHandler(ctrlpanel.OnlineHandler));
                // Two handlers on RefreshEvent, so each refresh raised here reaches both the
                // control panel and the range stem chart.
                this.AddHandler(RefreshEvent, new RoutedEventHandler(ctrlpanel.RefreshHandler));
                this.AddHandler(RefreshEvent, new RoutedEventHandler(rangestem.RefreshHandler));

                // Hide the multi-zone selectors (ROI mode, display mode).
                ctrlpanel.MultiZone = false;
            }
        }

        /// <summary>
        /// Initialise API dependent controls
        /// </summary>
        private void initialiseApiControls()
        {
            // setOnline calls this again on every connect; the constructor subscribes to the
            // controls' input once.
            signalratestemmax.Initialise(m_generalSettings.SignalRateStemMax);
            // Each control is bound to one general setting object; refreshSettings later calls
            // refresh() on the same three controls.
            rangemax.Initialise(m_generalSettings.RangeDisplayMax);
            rangemin.Initialise(m_generalSettings.RangeDisplayMin);
        }

        /// <summary>
        /// Get the true range.
        /// </summary>
        public String TrueRangeText1
        {
            get
            {
                String txt = "-";

                // A status of 0 is the only case that shows a number. Any other status gives "-".
                if (m_rangeData[0].status == 0)
                {
                    // Formatted to one decimal, so a 250 cm reading shows "250.0".
                    txt = m_rangeData[0].trueRange_cm.ToString("0.0");

                    // Readings above 4000 cm or NaN show "-". displayData has already turned
                    // values above 5000 into NaN, so for example 4500 shows "-" through the first
                    // test and 6000 through the NaN test.
                    if (m_rangeData[0].trueRange_cm > 4000.0f || float.IsNaN(m_rangeData[0].trueRange_cm))
                    {
                        txt = "-";
                    }
                }

                return txt;
            }
            // The setter ignores any value; the text comes only from m_rangeData.
            set
            {

            }
        }
        public String TrueRangeText1Min
        {
            get
            {
                String txt = "-";

                // Calls the TrueRangeText1 getter, so the minimum is shown only when the first
                // object's main reading is shown. It is formatted as whole centimetres.
                if(TrueRangeText1 != "-")
                    txt = m_rangeData[0].trueRangeMin_cm.ToString("0");

               
                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText1Max
        {
            get
            {
                String txt = "-";

                // Same gate as the minimum: the maximum appears only when TrueRangeText1 shows a
                // number.
                if (TrueRangeText1 != "-")
                    txt = m_rangeData[0].trueRangeMax_cm.ToString("0");

                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText2
        {
            get
            {
                String txt = "-";

                // Same rules as TrueRangeText1, applied to the second object at index 1.
                if (m_rangeData[1].status == 0)
                {
                    txt = m_rangeData[1].trueRange_cm.ToString("0.0");

                    if (m_rangeData[1].trueRange_cm > 4000.0f || float.IsNaN(m_rangeData[1].trueRange_cm))
                    {
                        txt = "-";
                    }
                }

                return txt;
            }
            set
            {

            }
        }

        public String TrueRangeText2Min
        {
            get
            {
                String txt = "-";

                // Gated on TrueRangeText2, so the minimum shows only when the second object's main
                // reading shows.
                if (TrueRangeText2 != "-")
                    txt = m_rangeData[1].trueRangeMin_cm.ToString("0");


                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText2Max
        {
            get
            {
                String txt = "-";

                // Gated on TrueRangeText2 and formatted as whole centimetres.
                if (TrueRangeText2 != "-")
                    txt = m_rangeData[1].trueRangeMax_cm.ToString("0");

                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText3
        {
            get
            {
                String txt = "-";

                // Same rules as TrueRangeText1, applied to the third object at index 2.
                if (m_rangeData[2].status == 0)
                {
                    txt = m_rangeData[2].trueRange_cm.ToString("0.0");

                    if (m_rangeData[2].trueRange_cm > 4000.0f || float.IsNaN(m_rangeData[2].trueRange_cm))
                    {
                        txt = "-";
                    }
                }

                return txt;
            }
            set
            {

            }
        }

        public String TrueRangeText3Min
        {
            get
            {
                String txt = "-";

                if (TrueRangeText3 != "-")
                    txt = m_rangeData[2].trueRangeMin_cm.ToString("0");


                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText3Max
        {
            get
            {
                String txt = "-";

                // Gated on TrueRangeText3. This maximum uses one decimal, so a value of 312 shows
                // "312.0", while the minimum shows "312".
                if (TrueRangeText3 != "-")
                    txt = m_rangeData[2].trueRangeMax_cm.ToString("0.0");

                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText4
        {
            get
            {
                String txt = "-";

                if (m_rangeData[3].status == 0)
                {
                    // The fourth object's reading uses whole centimetres ("0"), unlike the
                    // one-decimal format of objects one to three, so 250.4 shows "250".
                    txt = m_rangeData[3].trueRange_cm.ToString("0");

                    if (m_rangeData[3].trueRange_cm > 4000.0f || float.IsNaN(m_rangeData[3].trueRange_cm))
                    {
                        txt = "-";
                    }
                }

                return txt;
            }
            set
            {

            }
        }

        public String TrueRangeText4Min
        {
            get
            {
                String txt = "-";

                // Gated on TrueRangeText4, so it is blank whenever the fourth object's status or
                // range hides its reading.
                if (TrueRangeText4 != "-")
                    txt = m_rangeData[3].trueRangeMin_cm.ToString("0");


                return txt;
            }
            set
            {

            }
        }
        public String TrueRangeText4Max
        {
            get
            {
                String txt = "-";

                if (TrueRangeText4 != "-")
                    txt = m_rangeData[3].trueRangeMax_cm.ToString("0");

                return txt;
            }
            set
            {

            }
        }




        public String SignalRateText
        {
            // Two decimals, so 1.5 shows "1.50". Change notification for this property comes from
            // displayData.
            get { return m_signalRate.ToString("0.00"); }
            set { }
        }
        /// <summary>
        /// Gets the range.
        /// </summary>
        public String DMaxText
        {
            get
            {
                String txt = "-";

                // Shows one decimal unless m_rangeError is set, in which case it shows "-".
                if (!m_rangeError)
                {
                    txt = m_dmax_cm.ToString("0.0");
                }

                return txt;
            }
            set { }
        }



        /// <summary>
        /// Handler for whenever the user control gets initialized and brought into view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded is raised each time the tab is brought back into view. The first call
                // only clears m_firstTime, and later calls refresh from current state.
                if (!GuiUtility.IsInDesignerMode)
                {

                    /////////////////////////////////////////////////////
                    // Ensuring this code is only executed once.
                    if (m_firstTime)
                    {
                        m_firstTime = false;
                    }
                    else
                    {
                        // Device settings are written only while the sensor is online; the GUI
                        // refreshes below run either way.
                        if (ApplicationOnline)
                        {
                            // Set to timed ranging.
                            m_rangeSettings.RangingMode.setVal(VL53L1_SERIAL_COMMS_DLL.RangingMode.Ranging);
                            m_rangeSettings.OutputMode.setVal(VL53L1_SERIAL_COMMS_DLL.OutputMode.All);
                        }
                        // Refresh the gui.
                        refreshRangeDisplay();

                        // Refresh the gui.
                        refreshData();

                        // Refresh settings
                        refreshSettings();

                    }

                    ///////////////////////////////////////////////////////
                }
            }
            catch (Exception ae)
            {
                // Display error.
                Utilities.Utility.commonErrorMsgBox(SensorModel.SensorId.DeviceName+" Failure", ae.Message);
            }
        }

        public Boolean Ranging
        {
            // Only the setter is public; the private getter reads the chart's own flag.
            private get { return rangedisplay.Ranging; }
            // Sets the chart and the local flag together, then notifies NotRanging, which is
            // derived from m_ranging.
            set { rangedisplay.Ranging = value; m_ranging = value; OnPropertyChanged("NotRanging"); }
        }
        public Boolean NotRanging
        {
            get { return !m_ranging; }
            set { }
        }
        public void setRangeLimitsDataSource(EnumerableDataSource<DataPoint> upperSource, EnumerableDataSource<DataPoint> lowerSource)
        {

        }
        /// <summary>
        /// Start data measurement.
        /// </summary>
        public void start()
        {

            // rangedisplay is started before ctrlpanel; resume and stop keep the same order.
            rangedisplay.start();
            ctrlpanel.start();
        }
        public void resume()
        {
            rangedisplay.resume();
            ctrlpanel.resume();
        }
        /// <summary>
        /// Stop data measurement.
        /// </summary>
        public void stop()
        {
            rangedisplay.stop();
            ctrlpanel.stop();
            // After stopping, RefreshEvent reaches ctrlpanel.RefreshHandler and
            // rangestem.RefreshHandler through the handlers added in the constructor.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(RefreshEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Clear charts.
        /// </summary>
        public void reset()
        {
            rangestem.reset();
            rangedisplay.reset();
            ctrlpanel.reset();
            // Restarts the sample index passed to rangedisplay.displayData from 0.
            m_dataSampleCount = 0;
        }

        /// <summary>
        /// Refresh range display.
        /// </summary>
        public void refreshRangeDisplay()
        {
            // Bindings on DeveloperMode re-read it here, which is how the DeveloperMode setter's
            // change reaches the UI.
            OnPropertyChanged("DeveloperMode");
            rangedisplay.refreshDisplay();
            ctrlpanel.refreshDisplay();

            // Wait until device is connected, because display min/max config depends upon OK status.
            ctrlpanel.refreshSettings();
        }
        /// <summary>
        /// Refresh settings controls
        /// </summary>
        public void refreshSettings()
        {

            // Re-reads the three display-limit setting controls set up by initialiseApiControls.
            signalratestemmax.refresh();
            rangemax.refresh();
            rangemin.refresh();

            // Bindings re-query ShowAdditionalInfo, which reads the general setting on every get.
            OnPropertyChanged("ShowAdditionalInfo");
          
        }
        /// <summary>
        /// Display the range, status and signal rate.
        /// </summary>
        /// <param name="rangeData"></param>
        /// <param name="freq"></param>
        /// <param name="displayFreq"></param>
        /// <param name="refreshDisplay"></param>
        public void displayData(List<RangeData> rangeData, float freq, float displayFreq, Boolean refreshDisplay)
        {
            try
            {
                // Copies the list itself but not its elements. RangeData must be a class for the
                // element writes below to compile, so the NaN changes made through rangeData are
                // also seen through m_rangeData.
                m_rangeData = new List<RangeData>(rangeData);

                // Indices 0 to 3 are read directly. A list with fewer than four entries throws
                // here, the catch below shows it, and m_dataSampleCount is not increased.
                if (rangeData[0].trueRange_cm > 5000.0f)
                {
                    rangeData[0].trueRange_cm = float.NaN;
                }
                if (rangeData[1].trueRange_cm > 5000.0f)
                {
                    rangeData[1].trueRange_cm = float.NaN;
                }
                if (rangeData[2].trueRange_cm > 5000.0f)
                {
                    rangeData[2].trueRange_cm = float.NaN;
                }
                if (rangeData[3].trueRange_cm > 5000.0f)
                {
                    rangeData[3].trueRange_cm = float.NaN;
                }

                // Display range data.
                rangedisplay.displayData(rangeData, freq, displayFreq, m_dataSampleCount, refreshDisplay);

                if (refreshDisplay)
                {
                    // update controls.
                    ctrlpanel.displayData(ref rangeData, freq, displayFreq, true);

                    // Display range stem data.
                    rangestem.DisplayData(ref rangeData, (Int32)VL53L1_SERIAL_COMMS_DLL.MaxObjectsPerRoi);

                    // Each bound text property is notified, so its getter re-reads m_rangeData
                    // with the NaN limits already applied.
                    OnPropertyChanged("TrueRangeText1");
                    OnPropertyChanged("TrueRangeText1Min");
                    OnPropertyChanged("TrueRangeText1Max");
                    OnPropertyChanged("TrueRangeText2");
                    OnPropertyChanged("TrueRangeText2Min");
                    OnPropertyChanged("TrueRangeText2Max");
                    OnPropertyChanged("TrueRangeText3");
                    OnPropertyChanged("TrueRangeText3Min");
                    OnPropertyChanged("TrueRangeText3Max");
                    OnPropertyChanged("TrueRangeText4");
                    OnPropertyChanged("TrueRangeText4Min");
                    OnPropertyChanged("TrueRangeText4Max");
                    OnPropertyChanged("SignalRateText");
                }

                // Counted only when no exception occurred above.
                m_dataSampleCount++;
            }
            catch (Exception ae)
            {
                // Display error
                Utilities.Utility.commonErrorMsgBox("Ranging Error", Utilities.Utility.methodName() + ":" + ae.Message);


            }
        }
        /// <summary>
        /// Handle refresh config data event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refreshConfigData(object sender, RoutedEventArgs e)
        {
            refreshData();
        }
        /// <summary>
        /// Refresh config data.
        /// </summary>
        private void refreshData()
        {
            // Only raises change notifications and refreshes the chart text. True range texts are
            // not notified here; that happens in displayData.
            OnPropertyChanged("ApplicationOnline");

            // Refresh general description.
            rangedisplay.refreshDisplay();

            // We don't auto update true ranges because we don't have the
            // data yet in the range stem control.

            // Refresh ranging mode combo box
            OnPropertyChanged("RangeGain");
            OnPropertyChanged("RangeGainEnabled");

        }

        /// <summary>
        /// Event handler for control buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rangeConfigure(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ae)
            {
                Utilities.MsgBox newMsgBox = new Utilities.MsgBox(SensorModel.SensorId.DeviceName+" Failure", "Ok", ae.Message, "Cancel");
                newMsgBox.ShowDialog();
            }
        }

        /// <summary>
        /// Resize the data display so that it takes into account the screen real estate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void resizeDataDisplay(object sender, RoutedEventArgs e)
        {
            // Raised on this control and bubbled up to handlers added through ResizeDataDisplay.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ResizeDataDisplayEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Handle for changing range y max axis setting.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setRangeYAxisMax(object sender, RoutedEventArgs e)
        {
            // The cast requires the event args to be IntEventArgs; any other type throws
            // InvalidCastException, which is not caught here.
            IntEventArgs args = (IntEventArgs)e;
            // The integer value becomes the chart's upper range limit in cm.
            rangedisplay.RangeMax_cm = args.Value;
        }
        /// <summary>
        /// Handle for changing range y min axis setting.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setRangeYAxisMin(object sender, RoutedEventArgs e)
        {
            IntEventArgs args = (IntEventArgs)e;
            // The integer value becomes the chart's lower range limit in cm.
            rangedisplay.RangeMin_cm = args.Value;
        }
        /// <summary>
        /// event handler for refresh requests
        /// </summary>
        public RoutedEventHandler RefreshHandler
        {
            // Each get returns a new delegate wrapping refresh.
            get { return new RoutedEventHandler(refresh); }
            set { }
        }
        /// <summary>
        /// Refresh control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void refresh(object sender, RoutedEventArgs e)
        {
            // Refreshes this control first, then tunnels RefreshEvent to ctrlpanel and rangestem.
            refreshRangeDisplay();
            RoutedEventArgs newEventArgs = new RoutedEventArgs(RefreshEvent);
            RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// Get/Set developer option.
        /// </summary>
        public Boolean DeveloperMode
        {
            get { return m_developerMode; }
            set
            {
                m_developerMode = value;
                // refreshRangeDisplay raises the DeveloperMode change itself, so the setter needs
                // no separate notification.
                refreshRangeDisplay();
            }
        }
        /// <summary>
        /// DeveloperMode handler
        /// </summary>
        public RoutedEventHandler DeveloperModeHandler { get { return new RoutedEventHandler(developerMode); } set { } }
        /// <summary>
        /// DeveloperMode mode event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void developerMode(object sender, RoutedEventArgs e)
        {
            // Retrieve sender and enabled state
            BoolEventArgs ea = (BoolEventArgs)e;
            // Unlike the property setter, this path writes the field directly and passes the flag
            // to ctrlpanel without calling refreshRangeDisplay. The cast needs BoolEventArgs.
            m_developerMode = ea.Enabled;
            ctrlpanel.DeveloperMode = m_developerMode;
            OnPropertyChanged("DeveloperMode");
        }
        /// <summary>
        /// OnlineHandler event pass through
        /// </summary>
        public RoutedEventHandler OnlineHandler { get { return new RoutedEventHandler(setOnline); } set { } }
        /// <summary>
        /// Handler for setting controls online
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void setOnline(object sender, RoutedEventArgs e)
        {
            // The event args must be BoolEventArgs; Enabled carries the new online state.
            BoolEventArgs ea = (BoolEventArgs)e;
            Boolean newOnlineState = ea.Enabled;

            // If coming online
            if (newOnlineState)
            {
                // Get latest settings objects for the newly connected device
                m_rangeSettings = m_sensorSystem.rangeSettings();
                // Refresh the gui.
                refreshData();

                // Refresh the Api range controls 
                initialiseApiControls();
            }

            // Propagate event 
            BoolEventArgs newEA = new BoolEventArgs(MultiObjRangingTabUserControl.OnlineEvent, newOnlineState);
            // Raised in both directions. It tunnels from this control, and the constructor's
            // handler passes it to ctrlpanel.OnlineHandler.
            RaiseEvent(newEA);
        }

        public Boolean SpadMapAvailable
        {
            get
            {
                // Simply mirrors the developer-mode flag.
                return m_developerMode;
            }
        }

        public Boolean ApplicationOnline
        {
            get
            {
                Boolean state = false;
                // Online is the negation of the sensor system's Offline flag, read on each get.
                state = !m_sensorSystem.Offline;
                return state;
            }
            set
            {

            }
        }

        public void suspendUpdates()
        {
            // Forwarded only to rangedisplay; ctrlpanel and rangestem are not told.
            rangedisplay.suspendUpdates();
        }
        /// <summary>
        /// UserInputAction for bubbling permitted user changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void userInputAction(object sender, RoutedEventArgs e)
        {
            // The sender is the name of the controls currently being updated
            String controlName = ((UserControl)sender).Name;

            // Refresh the controls
            refreshSettings();
            // Settings controls are refreshed before the range display, and the RefreshEvent below
            // then reaches ctrlpanel and rangestem.
            refreshRangeDisplay();

            // Form new RoutedEventArgs
            RoutedEventArgs newEventArgs = new RoutedEventArgs(RefreshEvent);

            // Bubble the event up to any listeners
            RaiseEvent(newEventArgs);
        }
        public Boolean ShowAdditionalInfo
        {
            get
            {
                // Read from the general settings object taken in the constructor on every get;
                // refreshSettings notifies it.
                return m_generalSettings.ShowAdditionalInfo.getVal();
            }
        }
    }
}
