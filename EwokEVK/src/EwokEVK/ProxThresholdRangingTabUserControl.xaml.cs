/*
 * Runs a proximity-ranging tab: it wires the rangedisplay, sgnratedisplay and ctrlpanel child
 * controls to a shared refresh event and feeds each incoming sample to them. On every load after
 * the first, while the sensor system is online, it switches the range settings to proximity mode
 * with fixed tuning values and forces fixed region-of-interest bounds, first saving the previous
 * bounds and override flags. On unload it restores those saved values if it is online. displayData
 * takes the first sample of a list, hands it to the children with a running sample count, and
 * keeps the range, signal rate and error state that the bound text properties read. Because
 * DataContext is the control itself, the GUI updates through the property-change notifications
 * raised here.
 */
using API;
using static API.VL53L1_SERIAL_COMMS_DLL;
using GuiUtilities;
using SciChartUtilities;
using SensorModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using Utilities;
using System.Windows.Threading;
namespace EwokEVK
{
    public partial class ProxThresholdRangingTabUserControl : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Tunnelling event that SetOnline raises to pass the online state on as a BoolEventArgs.
        /// </summary>
        public static readonly RoutedEvent OnlineEvent = EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel,
        typeof(RoutedEventHandler), typeof(ProxThresholdRangingTabUserControl));

        /// <summary>
        /// Raised by refresh; InitialiseControls attaches the three children's RefreshHandler to it
        /// on this control, so raising it reaches them.
        /// </summary>
        public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel,
             typeof(RoutedEventHandler), typeof(ProxThresholdRangingTabUserControl));

        private const string cStdErrMsg = "\nPlease re-connect the device and restart this application.";

        /// <summary>
        /// Declared with new so that this event is the one OnPropertyChanged raises and the
        /// bindings listen to.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        private SensorSystem m_sensorSystem;

        /// <summary>
        /// Last range in cm from displayData; a NaN value or m_rangeError makes TrueRangeText show
        /// "NO TARGET".
        /// </summary>
        private float m_trueRange_cm = 0.0f;
        private float m_sgnRate_Mcps = 0.0f;
        private bool m_rangeError = false;
        private int m_dataSampleCount = 0;
        private RangeSettings m_rangeSettings;
        private DebugLog m_debugLog;
        private GeneralSettings m_generalSettings;
        /// <summary>
        /// The first loaded call only clears this flag, so the proximity settings are applied from
        /// the second load onward.
        /// </summary>
        private bool m_firstTime = true;
        /// <summary>
        /// Copy of the ROI bounds taken before they are forced; it is only meaningful while
        /// m_roiSaved is true.
        /// </summary>
        private VL53L1_ROI m_oldRoiSetting;

        private bool m_roiLeftOverride = false;
        private bool m_roiRightOverride = false;
        private bool m_roiTopOverride = false;
        private bool m_roiBottomOverride = false;
        /// <summary>
        /// Set by loaded after saving and cleared by unloaded after restoring, so unloaded never
        /// writes back values that were never saved.
        /// </summary>
        private bool m_roiSaved = false;

        private bool m_developerMode = false;


        public ProxThresholdRangingTabUserControl()
        {
            // Settings are fetched before InitialiseControls, which needs the named child elements
            // created by InitializeComponent.
            m_sensorSystem = SensorSystem.GetSensorSystem();
            m_debugLog = DebugLog.GetDebugLog("");
            m_debugLog.writeLine(Utility.methodName());
            m_rangeSettings = m_sensorSystem.rangeSettings();
            m_generalSettings = m_sensorSystem.generalSettings();
            InitializeComponent();
            InitialiseControls();
            this.DataContext = this;
        }

        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first load applies no settings and does no refresh.
                if (m_firstTime)
                {
                    m_firstTime = false;
                }
                else
                {
                    if (ApplicationOnline)
                    {
                        m_rangeSettings.RangingMode.setVal(RangingMode.Proximity);
                        m_rangeSettings.TuningParamID.setVal(1032867);
                        m_rangeSettings.TuningParam.setVal(10240);

                        // The current bounds and flags must be saved before they are overwritten
                        // below; in the other order the saved copy would hold the forced values.
                        m_oldRoiSetting.left = (UInt32)(m_rangeSettings.RoiLeft.getVal());
                        m_oldRoiSetting.right = (UInt32)(m_rangeSettings.RoiRight.getVal());
                        m_oldRoiSetting.top = (UInt32)(m_rangeSettings.RoiTop.getVal());
                        m_oldRoiSetting.bottom = (UInt32)(m_rangeSettings.RoiBottom.getVal());

                        m_roiLeftOverride = m_rangeSettings.RoiLeft.OverrideDflt;
                        m_roiRightOverride = m_rangeSettings.RoiRight.OverrideDflt;
                        m_roiTopOverride = m_rangeSettings.RoiTop.OverrideDflt;
                        m_roiBottomOverride = m_rangeSettings.RoiBottom.OverrideDflt;
                        m_roiSaved = true;

                        // Overrides are switched on for all four edges before the fixed bounds are
                        // written.
                        m_rangeSettings.RoiLeft.overrideDflt(true);
                        m_rangeSettings.RoiRight.overrideDflt(true);
                        m_rangeSettings.RoiBottom.overrideDflt(true);
                        m_rangeSettings.RoiTop.overrideDflt(true);

                        // Fixed bounds left 0, right 15, top 13, bottom 2; unloaded puts the saved
                        // ones back.
                        m_rangeSettings.RoiLeft.setVal(0);
                        m_rangeSettings.RoiRight.setVal(15);
                        m_rangeSettings.RoiTop.setVal(13);
                        m_rangeSettings.RoiBottom.setVal(2);
                    }
                    // The GUI refresh runs on every later load, online or not.
                    RefreshData();
                    RefreshControls();
                    refreshRangeDisplay();
                }
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        public void unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restoring needs both a live connection and a saved copy.
                if (ApplicationOnline && m_roiSaved)
                {
                    m_rangeSettings.RoiLeft.overrideDflt(m_roiLeftOverride);
                    m_rangeSettings.RoiRight.overrideDflt(m_roiRightOverride);
                    m_rangeSettings.RoiBottom.overrideDflt(m_roiBottomOverride);
                    m_rangeSettings.RoiTop.overrideDflt(m_roiTopOverride);

                    // Saved values are cast back from UInt32 to the int that setVal takes.
                    m_rangeSettings.RoiLeft.setVal((int)(m_oldRoiSetting.left));
                    m_rangeSettings.RoiRight.setVal((int)(m_oldRoiSetting.right));
                    m_rangeSettings.RoiTop.setVal((int)(m_oldRoiSetting.top));
                    m_rangeSettings.RoiBottom.setVal((int)(m_oldRoiSetting.bottom));
                    m_roiSaved = false;
                }
            }
            catch (Exception ex)
            {
                Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
            }
        }

        public RoutedEventHandler DeveloperModeHandler
        {
            get { return new RoutedEventHandler(developerMode); }
            set { }
        }
        public void developerMode(object sender, RoutedEventArgs e)
        {
            // The cast throws InvalidCastException if the event args are not a BoolEventArgs.
            BoolEventArgs pe = (BoolEventArgs)e;
            m_developerMode = pe.Enabled;
            ctrlpanel.DeveloperMode = m_developerMode;
            OnPropertyChanged("DeveloperMode");
        }

        /// <summary>
        /// With no subscriber nothing is raised.
        /// </summary>
        private void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

        }

        //Initialise thhe display controls
        public void InitialiseControls()
        {
            this.AddHandler(RefreshEvent, new RoutedEventHandler(rangedisplay.RefreshHandler));
            this.AddHandler(RefreshEvent, new RoutedEventHandler(sgnratedisplay.RefreshHandler));
            this.AddHandler(RefreshEvent, new RoutedEventHandler(ctrlpanel.RefreshHandler));

            // User input in ctrlpanel triggers userInputAction.
            ctrlpanel.UserInputAction += new RoutedEventHandler(userInputAction);
        }

        //Signal property change notification for all the data fields bound to the gui
        private void RefreshData()
        {
            OnPropertyChanged("ApplicationOnline");
            OnPropertyChanged("TrueRangeText");
           
        }

        //Signal property change notification for all the data control fields bound to the gui
        private void RefreshControls()
        {
            RefreshThresholds();
            OnPropertyChanged("ApplicationOnline");
        }

        public RoutedEventHandler OnlineHandler
        {
            get { return new RoutedEventHandler(SetOnline); }
            set { }
        }
        public RoutedEventHandler ValueChangedHandler
        {
            get { return new RoutedEventHandler(refresh); }
            set { }
        }
        public RoutedEventHandler RefreshHandler
        {
            get { return new RoutedEventHandler(refresh); }
            set { }
        }


        /// <summary>
        /// Unlike refresh, this does not raise RefreshEvent.
        /// </summary>
        private void userInputAction(object sender, RoutedEventArgs e)
        {
            refreshRangeDisplay();
            RefreshThresholds();
         }


        /// <summary>
        /// RefreshThresholds runs here and again inside RefreshControls; RefreshEvent is raised
        /// last so the children redraw after this control's own refresh.
        /// </summary>
        public void refresh(object sender, RoutedEventArgs e)
        {
            refreshRangeDisplay();
            RefreshThresholds();
            RefreshControls();
            //pass the refresh up
            RoutedEventArgs newEventArgs = new RoutedEventArgs(RefreshEvent);
            RaiseEvent(newEventArgs);
        }


        public void refreshRangeDisplay()
        {

            OnPropertyChanged("DeveloperMode");
            rangedisplay.refreshDisplay();
            sgnratedisplay.refreshDisplay();

            ctrlpanel.refreshDisplay();
            ctrlpanel.refreshSettings();
        }

        public void RefreshThresholds()
        {
            sgnratedisplay.refreshThresholds();
            rangedisplay.refreshThresholds();
        }


        /// <summary>
        /// Going online fetches the range settings again so later reads use the sensor system's
        /// current object; the state is then forwarded as OnlineEvent.
        /// </summary>
        public void SetOnline(object sender, RoutedEventArgs e)
        {
            BoolEventArgs pe = (BoolEventArgs)e;
            Boolean b = pe.Enabled;
            if (b)
            {
                m_rangeSettings = m_sensorSystem.rangeSettings(); 
            }
            BoolEventArgs newEventArgs = new BoolEventArgs(OnlineEvent, b);
            RaiseEvent(newEventArgs);
        }



        // Return true if online
        public bool ApplicationOnline
        {
            get
            {
                Boolean rc = false;
                // Read from the sensor system on every get; the setter ignores its value.
                rc = !m_sensorSystem.Offline;
                return rc;
            }// get 
            set { }
        }// ApplicationOnline()



        public string TrueRangeText
        {
            get
            {
                String rc = "NO TARGET";
                // Single.Equals treats NaN as equal to NaN, unlike ==, so a NaN range is caught
                // here; for example status 0 with 12.34 gives "12.3".
                if (!m_rangeError && !m_trueRange_cm.Equals(Single.NaN))
                    rc = m_trueRange_cm.ToString("0.0");
                return rc;
            }
            set { }
        }// TrueRangeText

        public String SignalRateText
        {
            get
            {
                String rc = "";
                // A rate of 0.456 gives "0.46"; a NaN rate formats to the culture's NaN symbol
                // and, when that is "NaN", is shown as "-".
                rc = (m_sgnRate_Mcps).ToString("0.00");
                if (rc == "NaN")
                {
                    rc = "-";
                }
                return rc;

            }// get
            set { }
        }// SignalRateText       

        public void start()
        {
            rangedisplay.start();
            sgnratedisplay.start();

            ctrlpanel.start();
        }

        /// <summary>
        /// Zeroes the count and passes it to both plots so new samples start from index 0.
        /// </summary>
        public void reset()
        {
            m_dataSampleCount = 0;
            sgnratedisplay.reset(m_dataSampleCount);
            rangedisplay.reset(m_dataSampleCount);
        }

        public void stop()
        {
            rangedisplay.stop();
            sgnratedisplay.stop();

            ctrlpanel.stop();
        }

        /// <summary>
        /// Only element 0 of the list is used; an empty list throws, and the catch below shows it
        /// in a message box.
        /// </summary>
        public void displayData(List<API.RangeData> rangeData, float freq, float displayFreq, bool refreshDisplay)
        {
            try
            {

                // Children get the count before it is incremented, so the first sample after reset
                // is index 0.
                rangedisplay.displayData(rangeData[0], freq, displayFreq, m_dataSampleCount, refreshDisplay);
                sgnratedisplay.displayData(rangeData[0], freq, displayFreq, m_dataSampleCount, refreshDisplay);

                ctrlpanel.displayData(rangeData[0],freq, displayFreq, refreshDisplay);

                // Any nonzero status marks the sample as an error, and TrueRangeText then shows
                // "NO TARGET".
                m_rangeError =  !(rangeData[0].status == 0);
                m_trueRange_cm = rangeData[0].trueRange_cm;
                m_sgnRate_Mcps = rangeData[0].signalRate_Mcps;
                OnPropertyChanged("TrueRangeText");
                OnPropertyChanged("SignalRateText");
                // Incremented last, so a sample that throws earlier does not advance the count.
                m_dataSampleCount++;
           

            }
            catch (Exception e)
            {
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + e.Message);                    
            }
        }
    }// class ProxThresholdRangingTabUserControl
}// namespace EwokEVK
