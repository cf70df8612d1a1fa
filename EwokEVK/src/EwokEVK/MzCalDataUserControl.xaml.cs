/*
 * A WPF user control that shows the calibration results held in the shared sensor system's AutoCal
 * data: inner and outer offsets, reference SPAD values, crosstalk plane values and a grid with one
 * offset label per ROI. The constructor fetches the shared model objects and builds a per-ROI
 * string collection backed by getMzOffsetVal. It then initialises the child controls and makes
 * itself the DataContext, so XAML bindings resolve against its properties. refresh raises
 * PropertyChanged for each displayed property so the bindings re-read the model. A change of ROI
 * mode first rebuilds the label grid with createMzOffsetDisplay, and displayMzOffsetData then
 * releases the labels only when the calibration data matches the mode. Input from child controls
 * and the override checkbox is passed on to parents as a bubbling UserInputEvent that carries a
 * control name.
 */
using GuiUtilities;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using System.Windows.Media;
using static API.VL53L1_SERIAL_COMMS_DLL;
using API;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for MzCalDataUserControl.xaml
    /// </summary>
    public partial class MzCalDataUserControl : UserControl, INotifyPropertyChanged
    {
        #region Fields (14)

        /// <summary>
        /// Defaults to true; each change is copied onto the built-in IsEnabled through
        /// OnEnabledChanged, which also enables or disables the child controls.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool),
            typeof(MzCalDataUserControl), new PropertyMetadata(true, new PropertyChangedCallback(OnEnabledChanged)));

        /// <summary>
        /// Defaults to Visible; each change is copied onto the control's own Visibility through
        /// OnControlVisibilityChanged.
        /// </summary>
        public static readonly DependencyProperty ControlVisibilityProperty = DependencyProperty.Register("ControlVisibility",
            typeof(System.Windows.Visibility), typeof(MzCalDataUserControl),
            new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnControlVisibilityChanged)));

        /// <summary>
        /// Bubbling routed event raised as StringEventArgs, whose message is the name of the child
        /// control that took input, or "overridextalkcal".
        /// </summary>
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MzCalDataUserControl));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// prop change event args
        /// </summary>
        private PropertyChangedEventArgs m_propertyChangedEvArgs = new PropertyChangedEventArgs("");

        /// <summary>
        /// reference to sensorsystem model object
        /// </summary>
        private SensorModel.SensorSystem m_sensorSystem;

        /// <summary>
        /// Set to true while the label grid is rebuilt and cleared only when displayMzOffsetData
        /// finds valid data; while it is true, getMzOffsetVal returns empty strings, so the labels
        /// show nothing.
        /// </summary>
        private bool m_blockRoiDisplay = false;

        private SensorModel.RangeSettings m_rangeSettings;

        private SensorModel.GeneralSettings m_generalSettings;

        /// <summary>
        /// Collection whose values come from getMzOffsetVal; the grid labels bind to its elements
        /// by index through the MzOffset property.
        /// </summary>
        private GuiUtilities.DelegateArray1DCollection<string> m_mzOffset;

        /// <summary>
        /// Pairs the applyoffset checkbox with the ApplyOffsetCorrection setting; the Checked and
        /// Unchecked handlers pass each new state to it.
        /// </summary>
        private CheckBoxHelper m_applyOffset;

        /// <summary>
        /// Pairs the overridextalkcal checkbox with the XTalkCalOverride setting.
        /// </summary>
        private CheckBoxHelper m_overrideXTalkCal;

        private DebugLog m_debugLog;

        private bool m_developerMode = false;

        #endregion Fields

        #region Delegates and Events (2)

        public delegate void NextPrimeDelegate();

        #endregion Delegates and Events
       
        #region Constructors (1)

        /// <summary>
        /// constructor
        /// </summary>
        public MzCalDataUserControl()
        {
            try
            {
                m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");
                m_debugLog.writeLine(Utility.methodName());
                // The settings objects must be fetched before initialiseControls runs, because it
                // hands them to the child controls.
                m_rangeSettings = m_sensorSystem.rangeSettings();
                m_generalSettings = m_sensorSystem.generalSettings();
                // Built before InitializeComponent so that the MzOffset property is never null
                // when the labels bind to it.
                m_mzOffset = new DelegateArray1DCollection<string>(new DelegateArray1DCollection<string>.getValDelegate(getMzOffsetVal));
                // Required to initialize variables
                InitializeComponent();
                // Must follow InitializeComponent, which creates the named child controls that
                // this method uses.
                initialiseControls();
                // With the control as its own DataContext, binding paths such as "MzOffset[3]" and
                // the names raised in refresh resolve against this class.
                this.DataContext = this;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Constructors

        #region Methods (50)

        /// <summary>
        /// initialise all controls
        /// </summary>
        private void initialiseControls()
        {
            // Each child control is given the setting it edits; the ranging mode and ROI mode
            // controls are typed by their enums.
            rangeoffsetcaldist.Initialise(m_rangeSettings.OffsetCalHeight);
            rangingmode.Initialise<RangingMode>(m_rangeSettings.RangingMode);
            roiselect.Initialise<RoiMode>(m_rangeSettings.RoiMode);
            // All three child controls report to userInputAction, which uses the sender's Name to
            // decide whether the grid must be rebuilt.
            rangeoffsetcaldist.UserInputEventHandler += new RoutedEventHandler(userInputAction);
            rangingmode.UserInputEventHandler += new RoutedEventHandler(userInputAction);
            roiselect.UserInputEventHandler += new RoutedEventHandler(userInputAction);
            // The helpers keep the checkboxes tied to their settings; refresh separately writes
            // IsChecked back from the same settings.
            m_applyOffset = new CheckBoxHelper(applyoffset, m_rangeSettings.ApplyOffsetCorrection);
            m_overrideXTalkCal = new CheckBoxHelper(overridextalkcal, m_rangeSettings.XTalkCalOverride);
        }

        /// <summary>
        /// property notifier
        /// </summary>
        /// <param name="name">string</param>
        private void OnPropertyChanged(string name)
        {
            // Raising is skipped when nothing is subscribed; otherwise fresh args that carry the
            // property name are stored and passed on.
            if (PropertyChanged != null)
            {
                m_propertyChangedEvArgs = new PropertyChangedEventArgs(name);
                PropertyChanged(this, m_propertyChangedEvArgs);
            }
        }

        #region consumer interface (8)

        /// <summary>
        /// Enabled property
        /// </summary>
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// visibility control
        /// </summary>
        public System.Windows.Visibility ControlVisibility
        {
            get { return (System.Windows.Visibility)GetValue(ControlVisibilityProperty); }
            set { SetValue(ControlVisibilityProperty, value); }
        }

        /// <summary>
        /// user input event handler
        /// </summary>
        public event RoutedEventHandler UserInputEventHandler
        {
            // Handlers attached here also catch the event while it bubbles up from this control to
            // its ancestors.
            add { AddHandler(UserInputEvent, value); ; }
            remove { RemoveHandler(UserInputEvent, value); ; }
        }

        /// <summary>
        /// on enabled changed
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnEnabledChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on this class's properties, so d is this control;
            // the static method forwards to the instance overload.
            MzCalDataUserControl targetObj = d as MzCalDataUserControl;
            targetObj.OnEnabledChanged(e);
        }

        /// <summary>
        /// on enabled changed
        /// </summary>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private void OnEnabledChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            bool newValue = (bool)e.NewValue;
            // Forwards the new value to the built-in IsEnabled.
            IsEnabled = newValue;
        }

        /// <summary>
        /// on setVisibility changed
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnControlVisibilityChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            MzCalDataUserControl targetObj = d as MzCalDataUserControl;
            targetObj.OnControlVisibilityChanged(e);
        }

        /// <summary>
        /// on control visibility changed
        /// </summary>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private void OnControlVisibilityChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Visibility newValue = (System.Windows.Visibility)e.NewValue;
            // Forwards the new value to the control's own Visibility.
            Visibility = newValue;
        }

        #endregion consumer interface

        /// <summary>
        /// user input action
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void userInputAction(object sender, RoutedEventArgs e)
        {
            // The sender's Name (for example "roiselect") selects the path below and is also the
            // message sent to the parent.
            string name = ((UserControl)sender).Name;
            // A new ROI mode changes RoiCount, so the scroll bar and the grid layout must be
            // redone before the data is shown again. Other inputs only need a refresh.
            if (name == "roiselect")
            {
                OnPropertyChanged("DisplayScrollBar");
                createMzOffsetDisplay();
                displayMzOffsetData();
            }
            // The refresh runs before the parent is notified, so the parent's handler sees this
            // control already updated.
            refresh();
            notifyUserInputEvent(name);
        }

        /// <summary>
        /// notify parent of UserInputEvent
        /// </summary>
        /// <param name="msg">string</param>
        private void notifyUserInputEvent(string msg)
        {
            // Raising the event with UserInputEvent as its routed event lets it bubble to handlers
            // attached through UserInputEventHandler.
            StringEventArgs args = new StringEventArgs(MzCalDataUserControl.UserInputEvent, msg);
            RaiseEvent(args);      
        }

        #region consumer interface (3)

        /// <summary>
        /// start
        /// </summary>
        public void start()
        {
        }

        /// <summary>
        /// stop
        /// </summary>
        public void stop()
        {
            clearData();
        }

        /// <summary>
        /// resume
        /// </summary>
        public void resume()
        {
        }

        #endregion consumer interface

        /// <summary>
        /// event fires when the datagrid is loaded
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        public void loaded(object sender, RoutedEventArgs e)
        {
            // Skipped when hosted by the designer, so no model queries run there.
            if (!GuiUtility.IsInDesignerMode)
            {
                // These properties are not raised by refresh. Apart from DisplayScrollBar, which
                // the ROI selector also raises, load is the only place where they are raised.
                OnPropertyChanged("ApplicationOnline");
                OnPropertyChanged("MultiZoneRanging");
                OnPropertyChanged("SingleZoneRanging");
                OnPropertyChanged("DisplayScrollBar");
                OnPropertyChanged("DeveloperMode");
                OnPropertyChanged("CalXTalkReady");
                // refresh already calls displayMzOffsetData, but the grid does not exist yet at
                // that point. The grid is therefore built next and the data shown again, so the
                // new labels get values.
                refresh();
                createMzOffsetDisplay();
                displayMzOffsetData();
            }
        }

        #region consumer interface (2)

        /// <summary>
        /// display data
        /// </summary>
        public void displayData()
        {
            try
            {
                // Any failure during refresh is shown in a message box instead of being passed to
                // the caller.
                refresh();
            }
            catch (Exception e)
            {
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + e.Message);
            }
        }

        /// <summary>
        /// refresh display
        /// </summary>
        public void refresh()
        {
            // Each name raised here makes bindings to that property re-read AutoCal data.
            OnPropertyChanged("InnerOffset");
            OnPropertyChanged("OuterOffset");
            OnPropertyChanged("NumberOfRefSpads");
            OnPropertyChanged("RefSpadLocation");
            OnPropertyChanged("XTalkPlaneOffset");
            OnPropertyChanged("XTalkXPlaneGradient");
            OnPropertyChanged("XTalkYPlaneGradient");
            OnPropertyChanged("XTalkShapeBinData");
            OnPropertyChanged("RefSpadEnables");
            OnPropertyChanged("DeveloperMode");
            OnPropertyChanged("CalXTalkReady");
            // The child controls and checkboxes are refreshed from their settings after the bound
            // properties have been raised.
            rangeoffsetcaldist.refresh();
            rangingmode.refresh();
            roiselect.refresh();
            displayMzOffsetData();
            applyoffset.IsChecked = m_rangeSettings.ApplyOffsetCorrection.getVal();
            overridextalkcal.IsChecked = m_rangeSettings.XTalkCalOverride.getVal();
        }

        #endregion consumer interface

        /// <summary>
        /// clear data
        /// </summary>
        private void clearData()
        {
            try
            {

            }
            catch (Exception e)
            {
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + e.Message);
            }
        }

        /// <summary>
        /// create multizone display
        /// </summary>
        public void createMzOffsetDisplay()
        {
            RoiMode mode = m_rangeSettings.RoiMode.getVal();
            int numRows = m_rangeSettings.RoiCount;
            int numCols = 1;
            // Blocked before the old labels are removed, so the new labels stay empty until
            // displayMzOffsetData confirms the data fits the mode.
            m_blockRoiDisplay = true;
            mzoffsetgrid.Children.Clear();
            mzoffsetgrid.ColumnDefinitions.Clear();
            mzoffsetgrid.RowDefinitions.Clear();
            // The square root is truncated to an integer, for example 8 ROIs gives 2 and 16 ROIs
            // gives 4, and the result is used for both dimensions before the loop below widens the
            // grid.
            numRows = (int)Math.Sqrt(m_rangeSettings.RoiCount);
            numCols = numRows;

            // readjust rows/cols, for portrait viewing
            bool setCol = false;
            // Grows columns and rows in turn, columns first, until the cells cover RoiCount. For 8
            // ROIs: 2x2 holds 4, 3 columns by 2 rows hold 6, and 3x3 holds 9, so it stops there.
            // For 0 ROIs the grid stays empty.
            while (numCols * numRows < m_rangeSettings.RoiCount)
            {
                if (setCol) { numRows++; } else { numCols++; }
                setCol = !setCol;
            }

            for (int cols = 0; cols < numCols; cols++)
            {
                ColumnDefinition dynColumn = new ColumnDefinition();
                // Auto sizing makes each column as wide as its widest label; rows below use the
                // same rule for height.
                dynColumn.Width = new GridLength(1, GridUnitType.Auto);
                mzoffsetgrid.ColumnDefinitions.Add(dynColumn);
            }
            for (int rows = 0; rows < numRows; rows++)
            {
                RowDefinition dynRow = new RowDefinition();
                dynRow.Height = new GridLength(1, GridUnitType.Auto);
                mzoffsetgrid.RowDefinitions.Add(dynRow);
            }
            // Columns are filled from the rightmost to the leftmost, each from top to bottom, so
            // ROI 0 lands in the top-right cell. With 8 ROIs in a 3x3 grid, the bottom-left cell
            // is left empty.
            for (int roiCount = 0, numC = numCols - 1; numC >= 0; numC--)
            {
                for (int numR = 0; numR < numRows; numR++)
                {
                    // Cells beyond RoiCount get no label.
                    if (roiCount < m_rangeSettings.RoiCount)
                    {
                        Label l = new Label();
                        l.Name = String.Format("roi_{0}", roiCount);
                        // The index in the binding path matches the label name, so label roi_n
                        // shows element n of MzOffset, which comes from getMzOffsetVal(n).
                        l.SetBinding(Label.ContentProperty, String.Format("MzOffset[{0}]", roiCount));
                            l.HorizontalAlignment = HorizontalAlignment.Stretch;
                            l.VerticalAlignment = VerticalAlignment.Stretch;
                            l.HorizontalContentAlignment = HorizontalAlignment.Center;
                            l.VerticalContentAlignment = VerticalAlignment.Center;
                            l.Margin = new Thickness(0);
                        Grid.SetColumn(l, numC);
                        Grid.SetRow(l, numR);
                        mzoffsetgrid.Children.Add(l);
                        roiCount++;
                    }
                }
            }
        }

        /// <summary>
        /// display mz Mm data
        /// </summary>
        public void displayMzOffsetData()
        {
            int n = m_rangeSettings.RoiCount;
            try
            {
                // When the data does not fit, the block set by createMzOffsetDisplay stays in
                // place and MzOffset is not raised, so the labels stay blank.
                if (validOffsetCalData())
                {
                    m_blockRoiDisplay = false;
                    // Raising MzOffset makes every indexed label binding re-evaluate against the
                    // collection.
                    OnPropertyChanged("MzOffset");
                }
            }
            catch (Exception e)
            {
                Utility.commonErrorMsgBox("Ranging Error", Utility.methodName() + ":" + e.Message);
            }
        }

        /// <summary>
        /// Returns true when the current mode's ROI count equals the ROI count stored with the
        /// calibration data. For example, a mode with 16 ROIs against data with 4 gives false.
        /// </summary>
        private bool validOffsetCalData()
        {
            RoiMode mode = m_rangeSettings.RoiMode.getVal();
            bool result = (m_rangeSettings.roisPerMode(mode) == m_sensorSystem.AutoCal.Data.RoiCount);
            // In the 2x2 (quadrant) mode the data counts as valid whatever the stored ROI count is.
            if (mode == RoiMode.Roi2x2)
            {
                // supports all roi modes
                result = true;
            }
            return result;
        }

        /// <summary>
        /// get mz distance data value
        /// </summary>
        /// <param name="roi">int</param>
        /// <returns>string</returns>
        private string getMzOffsetVal(int roi)
        {
            // An empty string is returned when there is no data, when display is blocked, when the
            // index is past the end of the array, or when an exception is swallowed below.
            string result = "";
            float[] offset = m_sensorSystem.AutoCal.Data.MzOffsetData;
            try
            {
                // Only the upper bound is checked; a negative roi throws on indexing, the
                // exception is caught, and the result stays empty.
                if((offset!=null) && !m_blockRoiDisplay)
                    if (offset.Length > roi)
                    {
                        // Formats the ROI index and its offset to two decimals, for example roi 3
                        // with 12.5 gives "3:12.50".
                        result = String.Format("{0}:{1:0.00}", roi, m_sensorSystem.AutoCal.Data.MzOffsetData[roi]);
                    }
            }
            catch (Exception)
            {
            }
            return result;
        }

        #region properties (20)

        /// <summary>
        /// Gives false when there is no sensor system. The empty setters here and on the properties
        /// below discard values written by bindings, and the getters always read the model.
        /// </summary>
        public bool ApplicationOnline
        {
            get
            {
                bool result = false;
                if (m_sensorSystem != null)
                {
                    result = !m_sensorSystem.Offline;
                }
                return result;
            }
            set { }
        }
        public string InnerOffset
        {
            // Reads AutoCal.Data on each call with no null check, so AutoCal and its Data must
            // exist whenever refresh raises these names.
            get { return m_sensorSystem.AutoCal.Data.InnerOffset.ToString(); }
            set { }
        }
        public string OuterOffset
        {
            get { return m_sensorSystem.AutoCal.Data.OuterOffset.ToString(); }
            set { }
        }
        public string XTalkPlaneOffset
        {
            // Formatted with two decimals, for example 1.5 gives "1.50"; the two gradients below
            // use the same format.
            get { return m_sensorSystem.AutoCal.Data.XTalkPlaneOffset_kcps.ToString("0.00"); }
            set { }
        }
        public string XTalkXPlaneGradient
        {
            get { return m_sensorSystem.AutoCal.Data.XTalkXPlaneGradient_kcps.ToString("0.00"); }
            set { }
        }
        public string XTalkYPlaneGradient
        {
            get { return m_sensorSystem.AutoCal.Data.XTalkYPlaneGradient_kcps.ToString("0.00"); }
            set { }
        }
        public string XTalkShapeBinData
        {
            // The shape bin data and the SPAD enables are turned into text by the calibration data
            // object itself.
            get { return m_sensorSystem.AutoCal.Data.getXTalkShapeBinDataStr(); }
            set { }
        }
        public string RefSpadEnables
        {
            get { return m_sensorSystem.AutoCal.Data.getRefSpadEnablesStr(); }
            set { }
        }
        public string NumberOfRefSpads
        {
            get { return m_sensorSystem.AutoCal.Data.RefSpadEnableCount.ToString(); }
            set { }
        }
        public string RefSpadLocation
        {
            get { return m_sensorSystem.AutoCal.Data.RefSpadLocation.ToString(); }
            set { }
        }
        public bool SingleZoneRanging
        {
            get
            {
                // Always the opposite of MultiZoneRanging; neither property has a setter.
                return !MultiZoneRanging;
            }
        }
        public bool MultiZoneRanging
        {
            get { return (m_rangeSettings.RangingMode.getVal() == RangingMode.MultiZone); }
        }
        public ScrollBarVisibility DisplayScrollBar
        {
            get
            {
                ScrollBarVisibility result = ScrollBarVisibility.Disabled;
                // The threshold is strict: 16 ROIs keep the scroll bar disabled, while 17 or more
                // show it.
                if (m_rangeSettings.RoiCount > 16)
                {
                    result = ScrollBarVisibility.Visible;
                }
                return result;
            }
            set { }
        }
        
        public bool DeveloperMode
        {
            get
            {
                // Read from the shared general settings on each call, so raising DeveloperMode in
                // refresh picks up a change made elsewhere.
                return m_generalSettings.DeveloperMode.getVal();
            }
            set
                {
                    m_developerMode = value;
                    OnPropertyChanged("DeveloperMode");
                }
        }

        public bool CalXTalkReady
        {
            get
            {
                // True once crosstalk calibration has been reached: the XTalkCalibrated or
                // OffsetCalibrated state.
                bool result = (m_sensorSystem.AutoCal.SystemCalState == SensorModel.AutoCalibration.OverallCalState.XTalkCalibrated
                             || m_sensorSystem.AutoCal.SystemCalState == SensorModel.AutoCalibration.OverallCalState.OffsetCalibrated)
                             || (m_sensorSystem.AutoCal.SystemCalState == SensorModel.AutoCalibration.OverallCalState.OffsetCalibrated);
                return result;
            }
            set { }
        }

        #endregion properties

        #region event handlers (2)

        /// <summary>
        /// apply offset checked
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void applyOffset_Checked(object sender, RoutedEventArgs e)
        {
            // The new state goes to the helper for ApplyOffsetCorrection; unlike the override
            // handlers below, this raises no UserInputEvent.
            m_applyOffset.update(true);
        }

        /// <summary>
        /// apply offset unchecked
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void applyOffset_Unchecked(object sender, RoutedEventArgs e)
        {
            m_applyOffset.update(false);
        }

        #endregion event handlers
 
        
        /// <summary>
        /// override xtalk calibration checked
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void overrideXTalkCal_Checked(object sender, RoutedEventArgs e)
        {
            // After the setting is updated, the parent is notified with the checkbox's name, in
            // the same way as input from the child controls.
            m_overrideXTalkCal.update(true);
            notifyUserInputEvent("overridextalkcal");
        }

        /// <summary>
        /// override xtalk calibration unchecked
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void overrideXTalkCal_Unchecked(object sender, RoutedEventArgs e)
        {
            m_overrideXTalkCal.update(false);
            notifyUserInputEvent("overridextalkcal");
        }

        #endregion Methods

        /// <summary>
        /// property
        /// </summary>
        public DelegateArray1DCollection<string> MzOffset
        {
            // The same collection instance is returned for the control's whole life, so raising
            // "MzOffset" is enough to refresh every label.
            get { return m_mzOffset; }
        }
    }
}
