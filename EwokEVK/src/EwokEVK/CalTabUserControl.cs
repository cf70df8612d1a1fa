/*
 * Holds the calibration tab's shared state and part of its bindable surface: pending-request flags
 * and result latches, lookup tables that turn an AutoCalibration.CalState or OverallCalState into
 * display text or a brush, the instruction texts, and read-only properties recomputed from
 * m_sensorSystem.AutoCal on every read. The constructor fills the lookup tables, so each indexer
 * here throws KeyNotFoundException for a state it did not add. Values change only through the
 * handlers and worker callbacks that set the flags and AutoCal states. OnPropertyChanged then
 * tells bound views to read these properties again.
 */
using GuiUtilities;
using SensorModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities;

namespace EwokEVK
{
    partial class CalTabUserControl : UserControl
    {
        #region Private Member Variables

        // Variables to control the calibration panel.
        private bool m_calXTalkLatch = false;
        /// <summary>
        /// The latches are cleared whenever the matching calibration is requested and by
        /// resetButton_Executed. ResultsInfo shows its results text only while the latch for the
        /// current overall state is true.
        /// </summary>
        private bool m_calOffsetLatch = false;
        private bool m_calRefSpadLatch = false;

        /// <summary>
        /// These two are written by the ResultsInfo and Options getters as a side effect.
        /// ResultsInfoVisible and OptionsVisible are therefore only current after those text
        /// properties have been read.
        /// </summary>
        private bool m_resultsInfoVisible = false;
        private bool m_calResultsVisible = false;
        private bool m_optionsVisible = false;

        /// <summary>
        /// Pending requests. A Cal button sets one, and runButton_Executed clears the first one set
        /// and starts its calibrator. While any is set, UserInfo shows the Run prompt, Options is
        /// blanked and CalibrateButtonEnabled can turn true.
        /// </summary>
        private bool m_calRefSpadRequested = false;
        /// <summary>
        /// Set by the combined Ref SPAD plus X-Talk button. The Ref SPAD completion callback then
        /// starts X-Talk, and the X-Talk completion callback turns this flag into an offset
        /// request.
        /// </summary>
        private bool m_calRefSpadXTalkRequested = false;
        private bool m_calOffsetRequested = false;
        /// <summary>
        /// Set after calOffsetRunButton_Executed starts the offset worker. A successful offset
        /// completion clears it and executes the save command.
        /// </summary>
        private bool m_calOffsetRunRequested = false;
        
        private bool m_calXTalkRequested = false;

        /// <summary>
        /// Copied to both cal data child controls by developerMode.
        /// </summary>
        private bool m_developerMode = false;

        // Dictionary to lookup Calibration info Messages given Calibration state
        private Dictionary<AutoCalibration.CalState, string> m_userInfoRefSpadMsgs = new Dictionary<AutoCalibration.CalState, string>();
        private Dictionary<AutoCalibration.CalState, string> m_userInfoOffsetMsgs = new Dictionary<AutoCalibration.CalState, string>();
        private Dictionary<AutoCalibration.CalState, string> m_userInfoXTalkMsgs = new Dictionary<AutoCalibration.CalState, string>();

        // Dictionary to lookup Calibration state colors given Calibration state
        private Dictionary<AutoCalibration.CalState, SolidColorBrush> m_calStateColours = new Dictionary<AutoCalibration.CalState, SolidColorBrush>();

        // Dictionary to lookup status string given cal state
        private Dictionary<AutoCalibration.CalState, string> m_calStateMsg = new Dictionary<AutoCalibration.CalState, string>();

        // Dictionary to lookup status info string given cal state
        private Dictionary<AutoCalibration.CalState, string> m_calStatusInfoMsg = new Dictionary<AutoCalibration.CalState, string>();

        // Dictionary to lookup NextAction info string given cal state
        private Dictionary<AutoCalibration.OverallCalState, string> m_nextActionMsg = new Dictionary<AutoCalibration.OverallCalState, string>();

        // Const string for states with no calibration information
        private const String cNullStr = "";

        /// <summary>
        /// Pause in milliseconds, taken on the calling thread right after each calibrator is
        /// started and inside each begin callback.
        /// </summary>
        private const int cShortWaitPeriod_ms = 10;

        private const string cStdErrMsg = "\nPlease re-connect the VL53l1 device and restart this application.";

        private string m_rangeCalString = "";

        // Calibration usage information strings
        private const string cRefSpadInstructions = "Ref Spad Calibration:-\n" +
                                                    "• Reference SPADs must be calibrated to enable the optimum SPADS to provide a suitable signal reference.\n" +
                                                    "• Reference SPAD calibration can be achieved by executing one of the following options.\n" +
                                                    "\t1) Manually load values from file - Click 'Load'.\n" +
                                                    "\t2) Perform Auto Calibration sequence - Click 'Cal Ref SPADS'.";

        private const string cXTalkInstructions = "X-Talk Compensation:-\n" +
                                                  "• If there is glass in front of the sensor, X-Talk Compensation calibration is required for optimum ranging performance.\n" +
                                                  "• X-Talk Compensation Factor Calibration can be achieved by executing one of the following options.\n" +
                                                  "\t1) Manually load values from file - Click 'Load'.\n" +
                                                  "\t2) Perform Auto Calibration sequence - Click 'Cal X-Talk'.";

        private const string cOffsetInstructions = "Offset:-\n" +
                                                  "• Range Offset Calibration can be achieved by executing one of the following options.\n" +
                                                  "\t1) Manually load values from file - Click 'Load'.\n" +
                                                  "\t2) Perform Auto Calibration sequence - Click 'Cal Offset'.";

        // Miscellaneous data
        private const int cOffsetDflt = 0;
        /// <summary>
        /// Built in the constructor from the CalDataFile setting, the application data folder for
        /// the device and a *.txt filter. loadButton_Executed reads the chosen file through it.
        /// </summary>
        private FileSelectionHelper m_calDataFileHelper;
        private SensorSystem m_sensorSystem;
        private RangeSettings m_rangeSettings;

        // Threads
        private ThreadExecution m_refSpadAutoCalibrator = null;
        private ThreadExecution m_xtalkAutoCalibrator = null;
        private ThreadExecution m_offsetAutoCalibrator = null;
        private DebugLog m_debugLog;

        #endregion

        #region Properties

        public bool OneClickCal
        {
            get
            {
                // True only when the sensor system reports OneClickRefXTalkCal and VL53L1X is
                // false.
                return m_sensorSystem.OneClickRefXTalkCal && !VL53L1X;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. The refresh methods call it with many
        /// property names in a row.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Public Methods
        public void shutdown()
        {

        }

        public bool ApplicationOnline
        {
            // Unlike the other getters here, this one tolerates a null m_sensorSystem and reports
            // false for it.
            get { return m_sensorSystem != null && !(m_sensorSystem.Offline); }
            set { }
        }

        public string DeviceIdString
        {
            get 
            { 
                return m_sensorSystem.sensorId().DeviceTypeStr;
            }
            set { }
        }

        // Return the state of the X Talk Calibration (coloured text for user info)
        public System.Windows.Media.SolidColorBrush XTalkCalStatusColour
        {
            get
            {
                // The brush comes from m_calStateColours, which the constructor fills for all six
                // CalState values.
                return m_calStateColours[m_sensorSystem.AutoCal.XTalkCalState];
            }
            set { }
        }

        // Return the state of the Offset Calibration (coloured text for user info)
        public System.Windows.Media.SolidColorBrush OffsetCalStatusColour
        {
            get
            {
                // Follows the ranging mode: MzOffsetCalState in multi-zone mode and OffsetCalState
                // otherwise, the same choice getOffsetCalState makes.
                if (MultiZoneRanging)
                {
                    return m_calStateColours[m_sensorSystem.AutoCal.MzOffsetCalState];
                }
                else
                    return m_calStateColours[m_sensorSystem.AutoCal.OffsetCalState];
            }
            set { }
        }

        // Return the state of the Ref SPAD Calibration (coloured text for user info)
        public System.Windows.Media.SolidColorBrush RefSpadCalStatusColour
        {
            get
            {
                return m_calStateColours[m_sensorSystem.AutoCal.RefSpadCalState];
            }
            set { }
        }

        public string RangeCalStatus
        {
            get { return m_rangeCalString; }
            set
            {
                m_rangeCalString = value;
                // The only setter here that stores its value. It then notifies RangeCalStatus so
                // bound views read the new text.
                OnPropertyChanged("RangeCalStatus");
            }
        }


        public string NextActionMsg
        {
            // The table holds five OverallCalState keys, with its wording chosen by VL53L1X at
            // construction. A SystemCalState outside those keys throws KeyNotFoundException.
            get { return m_nextActionMsg[m_sensorSystem.AutoCal.SystemCalState]; }
            set { }
        }

        #endregion
    }
}
