/*
 * Provides the connection and ranging buttons panel, whose XAML bindings read computed properties
 * from this control. The properties are not cached: each getter reads the shared SensorSystem or
 * the SerialConnector passed to setSerialConnector. refreshDisplay and the handlers raise
 * PropertyChanged so the bindings read them again. setSerialConnector must run before the control
 * loads, because the first Loaded pass starts a connection through that connector. User actions
 * leave the control as routed events: Reset and UserInputEvent bubble up to ancestors, and
 * OnlineEvent tunnels down.
 */
namespace EwokEVK
{
	/// <summary>
	/// Interaction logic for CtrlButtonsUserControl.xaml
	/// </summary>
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;

	using static API.VL53L1_SERIAL_COMMS_DLL;
	using global::GuiUtilities;
	using global::SensorModel;
	using global::Utilities;

	public partial class CtrlButtonsUserControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{

		public CtrlButtonsUserControl()
		{
			try
			{
				m_sensorSystem = SensorSystem.GetSensorSystem();
				m_debugLog = DebugLog.GetDebugLog("");
				m_debugLog.writeLine(Utility.methodName());
				m_debugLog.writeLine(string.Format("{0}:Create DeviceDetector", Utility.methodName()));
				InitializeComponent();
				initialiseControls();
				// Making the control its own DataContext lets the XAML bind to these properties by
				// name, and the refreshDisplay call that follows then prompts those bindings to
				// read.
				this.DataContext = this;
				refreshDisplay();
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// set the serial connector
		/// </summary>
		/// <param name="serialConnector"></param>
		public void setSerialConnector(ref SerialConnector serialConnector)
		{
			// Most getters and handlers below dereference this field, so it must be assigned
			// before loaded runs or bindings are refreshed.
			m_serialConnector = serialConnector;
		}

		/// <summary>
		/// this method is invoked when the control is loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void loaded(object sender, RoutedEventArgs e)
		{
			// In the designer there is no live sensor system, so nothing runs there.
			if (!GuiUtility.IsInDesignerMode)
			{
				// The notifications and auto-connect run only on the first Loaded event, and later
				// Loaded events just refresh the bindings.
				if (m_firstTime)
				{
					OnPropertyChanged("AutoConnecting");
					OnPropertyChanged("AutoConnectStatus");
					OnPropertyChanged("MultiSensor");
					// The automatic serial connection starts only outside Bluetooth mode. The
					// Connect button uses run(true) instead of run(false).
					if (!m_sensorSystem.Bluetooth)
					{
						m_serialConnector.updateConnectionStatus(AutoConnectState.AttemptingConnection);
						m_serialConnector.run(false);
					}
					m_firstTime = false;
				}
				refreshDisplay();
			}
		}

		/// <summary>
		/// Initial Controls
		/// </summary>
		public void initialiseControls()
		{
			// After Initialise, sensor selection changes reach userInputAction, which re-raises
			// them from this control.
			sensorselection.Initialise(m_sensorSystem.rangeSettings().VL53L1Device);
			sensorselection.UserInputEventHandler += userInputAction;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each read returns a new delegate to setOnline, and the empty setter discards any value
		/// assigned.
		/// </summary>
		public RoutedEventHandler OnlineHandler
		{
			get { return new RoutedEventHandler(setOnline); }
			set { }
		}

		/// <summary>
		/// These events are stored by WPF's routed event system rather than a delegate field, so
		/// handlers see any matching event routed through this control.
		/// </summary>
		public event RoutedEventHandler Reset
		{
			add { AddHandler(ResetEvent, value); }
			remove { RemoveHandler(ResetEvent, value); }
		}

		public event RoutedEventHandler SetOnline
		{
			add { AddHandler(OnlineEvent, value); }
			remove { RemoveHandler(OnlineEvent, value); }
		}
		public event RoutedEventHandler UserInputAction
		{
			add { AddHandler(UserInputEvent, value); }
			remove { RemoveHandler(UserInputEvent, value); }
		}

		/// <summary>
		/// The event carries the sender's name as its string, for example "sensorselection".
		/// </summary>
		private void notifyUserInputEvent(string msg)
		{
			StringEventArgs newEventArgs = new StringEventArgs(UserInputEvent, msg);
			RaiseEvent(newEventArgs);
		}

		private void userInputAction(object sender, RoutedEventArgs e)
		{
			// Only a sender named "sensorselection" is forwarded, and any other name is ignored. A
			// sender that is not a UserControl throws on this cast.
			string name = ((System.Windows.Controls.UserControl) sender).Name;
			switch (name)
			{
				case "sensorselection":
					notifyUserInputEvent(name);
					break;
			}

		}

		/// <summary>
		/// update operational status ModelOffline <-> ModelOnline
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void setOnline(object sender, RoutedEventArgs e)
		{
			// Callers must pass BoolEventArgs, because any other args type throws here.
			BoolEventArgs e2 = (BoolEventArgs)e;
			bool online = e2.Enabled;
		}

		/// <summary>
		/// update operational status 
		/// </summary>
		/// <param name="online"></param>
		public void setOnline(bool online)
		{
			// OnlineEvent is registered as tunnelling, so ancestor handlers run before any on this
			// control.
			BoolEventArgs newEventArgs = new BoolEventArgs(OnlineEvent, online);
			RaiseEvent(newEventArgs);
		}

		/// <summary>
		/// boolean to indicate whether the main buttons should be displayed or not 
		/// </summary>
		public bool MainButtonsVisible
		{
			// The value changes only through the visible handler, and assignments through the
			// setter are dropped.
			get { return m_visible; }
			set { }
		}

		public RoutedEventHandler RefreshHandler
		{
			get { return new RoutedEventHandler(refresh); }
			set { }
		}

		public RoutedEventHandler VisibleHandler
		{
			get { return new RoutedEventHandler(visible); }
			set { }
		}

		/// <summary>
		/// refresh event handler which calls refresh method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void refresh(object sender, RoutedEventArgs e)
		{
			refreshDisplay();
		}

		/// <summary>
		/// visible event handler to record visibility boolean
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void visible(object sender, RoutedEventArgs e)
		{
			// Requires BoolEventArgs. The stored flag is published via MainButtonsVisible.
			BoolEventArgs e2 = (BoolEventArgs)e;
			m_visible = e2.Enabled;
			OnPropertyChanged("MainButtonsVisible");
		}

		/// <summary>
		/// refresh the control properties
		/// </summary>
		private void refreshDisplay()
		{
			// Raising each name makes the bindings call the getters again, which recompute from
			// the current sensor and connector state.
			OnPropertyChanged("ComPort");
			OnPropertyChanged("BaudRate");
			OnPropertyChanged("ComPortList");
			OnPropertyChanged("ConnectEnabled");
			OnPropertyChanged("ApplicationOnline");
			OnPropertyChanged("AutoConnecting");
			OnPropertyChanged("AutoConnectStatus");
			OnPropertyChanged("StartEnabled");
			OnPropertyChanged("StopEnabled");
			OnPropertyChanged("ResetEnabled");
			OnPropertyChanged("SerialCommsControlsVisible");
		}

		public bool ApplicationOnline
		{
			get
			{
				bool isOnline = false;

				// Online means the sensor system is not offline.
				isOnline = !m_sensorSystem.Offline;

				// m_online holds the last value seen, so focus moves only when the state flips.
				// For example, the first read after the system comes online moves focus once, and
				// repeated reads do nothing.
				if (m_online != isOnline)
				{
					m_online = isOnline;
					// set keyboard focus to start button to allow Ewok keyboard to initiate ranging
					start.Focus();
				}

				return isOnline;
			}
			set { }
		}


		public bool Ranging
		{
			get { return !m_sensorSystem.Idle; }
			
			// The getter is derived from the sensor system. Assigning any value raises
			// notifications for every property that depends on ranging.
			set
			{
				m_ranging = value;
				OnPropertyChanged("Ranging");
				OnPropertyChanged("NotRanging");
				OnPropertyChanged("Idle");
				OnPropertyChanged("StartEnabled");
				OnPropertyChanged("StopEnabled");
				OnPropertyChanged("ResetEnabled");
			}
		}

		public bool NotRanging
		{
			get { return m_sensorSystem.Idle; }
			set { }
		}

		public bool Idle
		{
			get { return m_sensorSystem.Idle; }
			set { }
		}

		public bool SerialCommsControlsVisible
		{
			get {
				bool visible = false;
				// Returns false when the sensor system is missing. Otherwise the serial controls
				// show only in Bluetooth mode.
				if (m_sensorSystem != null)
				{
					visible = m_sensorSystem.Bluetooth;
				}
				return visible;
			}
			set { }
		}

		public string AutoConnectStatus
		{
			get { return m_serialConnector.AutoConnectStatus; }
			set { }
		}

		public bool ConnectEnabled
		{
			get
			{
				// For example, port "COM3" while offline and not connecting enables Connect. An
				// empty port name, being online or a connection in progress disables it.
				return m_serialConnector.ComPort != "" && m_sensorSystem.Offline && !m_serialConnector.Connecting;
			}
			set { }
		}

		public bool CommsSelectionEnabled
		{
			get {
				// Ranging reads the sensor system's Idle flag, so selection is locked while
				// ranging.
				return !m_serialConnector.Connecting && !Ranging; 
			}
			set { }
		}

		public bool BaudRateSelectEnabled
		{
			get {
				return !m_serialConnector.Connecting;
			}
			set { }
		}

		public bool ResetCommsEnabled
		{
			get {
				return !m_serialConnector.Connecting;
			}
			set { }
		}

		public List<ComboBoxItemString> ComPortList
		{
			get { return m_serialConnector.ComPortList; }
			set {  }
		}

		public uint ComPortId
		{
			get { return m_serialConnector.ComPortId; }
			set { }
		}

		public uint BaudRate
		{
			get
			{
				// Returns the combo index, not the rate: 460800 gives 1 and any other rate gives
				// 0. It also caches the id that baudRate_ValueChanged compares against.
				m_baudRateId = 0;
				m_baudRate = m_serialConnector.BaudRate;
				m_baudRateId = getBaudRateId(m_baudRate);
				return m_baudRateId;
			}

			set { }
		}

		public bool MultiSensor
		{
			get { return m_sensorSystem.MultiSensor; }
			set { }
		}

		private void refreshComPorts_Click(object sender, RoutedEventArgs e)
		{
			// Reset bubbles to ancestors before the connector disconnects. The notifications after
			// it then re-read the connection state.
			RoutedEventArgs newEventArgs = new RoutedEventArgs(CtrlButtonsUserControl.ResetEvent);
			RaiseEvent(newEventArgs);

			m_serialConnector.disconnect();

			// force update of important inputs
			OnPropertyChanged("ComPort");
			OnPropertyChanged("BaudRate");
			OnPropertyChanged("ComPortList");
			OnPropertyChanged("ConnectEnabled");
			OnPropertyChanged("ApplicationOnline");
			OnPropertyChanged("AutoConnecting");
			OnPropertyChanged("AutoConnectStatus");
		}

		/// <summary>
		/// getBaudRateId and getBaudRate map 115200 to 0 and 460800 to 1 in both directions. Any
		/// other rate maps to 0 and so comes back as 115200.
		/// </summary>
		private uint getBaudRateId(uint baudRate)
		{
			uint id = 0;
			switch (baudRate)
			{
                case 460800:
					id = 1;
					break;
			    default:
			        break;
			}

			return id;
		}

		private uint getBaudRate(uint baudRateId)
		{
			uint baudRate = 115200;
			switch (baudRateId)
			{
				case 1:
					baudRate = 460800;
					break;
				default:
					break;
			}
			return baudRate;
		}

		private void comPort_ValueChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				// Selection changes raised before the control has loaded are ignored.
				if (IsLoaded)
				{
					// update Com port selection 
					ComboBoxItemString selectedComPort = (ComboBoxItemString)comportselection.SelectedItem;
					if (selectedComPort != null)
					{
						// Reselecting the current port changes nothing. A different port is
						// written to the connector at once and flagged for Connect.
						if (selectedComPort.ValueString != m_serialConnector.ComPort)
						{
							m_serialConnector.ComPort = selectedComPort.ValueString;
							m_serialConnector.ComPortId = selectedComPort.Value;
							m_comPortChanged = true;
							OnPropertyChanged("ConnectEnabled");
							OnPropertyChanged("BaudRateSelectEnabled");
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
			}
		}

		private void baudRate_ValueChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				if (IsLoaded)
				{
					// update baud rate selection
					ComboBoxItemString selectedBaudRate = (ComboBoxItemString)baudrateselection.SelectedItem;
					if (selectedBaudRate != null)
					{
						// Compares against the id cached by the BaudRate getter. A new index is
						// written to the connector immediately as a rate.
						if (selectedBaudRate.Value != m_baudRateId)
						{
							m_baudRateId = selectedBaudRate.Value;
							m_serialConnector.BaudRate = getBaudRate(m_baudRateId);
							m_baudRateChanged = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
			}
		}

		private void connectButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (m_comPortChanged) 
				{
					m_comPortChanged = false;
					OnPropertyChanged("ComPort");
				}

				// The pending flags are cleared here, and their notifications make the combo boxes
				// re-read the connector's values.
				if (m_baudRateChanged)
				{
					// Writes the rate for the currently selected baud rate index to the connector.
					m_serialConnector.BaudRate = getBaudRate(m_baudRateId);
					m_baudRateChanged = false;
					OnPropertyChanged("BaudRate");
				}
				// The status is set to AttemptingConnection before run(true), so AutoConnectStatus
				// shows the attempt. Exceptions become a message box.
				m_serialConnector.updateConnectionStatus(AutoConnectState.AttemptingConnection);
				m_serialConnector.run(true);
			}
			catch (Exception ex)
			{
				Utility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
			}
		}

		private void updateConnectionStatus()
		{
			// update status control properties
			OnPropertyChanged("ConnectEnabled");
			OnPropertyChanged("CommsSelectionEnabled");
			OnPropertyChanged("AutoConnecting");
			OnPropertyChanged("AutoConnectStatus");
		}

		/// <summary>
		/// to calculate whether the start buttons should be enabled
		/// </summary>
		public bool StartEnabled
		{
			// Enabled only when online and idle, with StopEnabled below needing online and
			// ranging. Reading ApplicationOnline may also move focus.
			get { return ApplicationOnline && !Ranging; }
			set { }
		}

		/// <summary>
		/// to calculate whether the stop buttons should be enabled
		/// </summary>
		public bool StopEnabled
		{
			get { return ApplicationOnline && Ranging; }
			set { }
		}

		/// <summary>
		/// to calculate whether the reset buttons should be enabled
		/// </summary>
		public bool ResetEnabled
		{
			get
			{
				bool enable = false;
				// Offline gives false. Online and ranging gives false and clears m_resetClicked.
				// Online and idle enables Reset unless m_resetClicked is set.
				if (ApplicationOnline)
				{
					if (Ranging)
					{
						m_resetClicked = false;
					}
					else
					{
						enable = !m_resetClicked;
					}
				}
				return enable; 
			}
			set { }
		}

		/// <summary>
		/// produce an error message box
		/// </summary>
		/// <param name="title"></param>
		/// <param name="errMsg"></param>
		public void reportError(string title, string errMsg)
		{
			Utility.commonErrorMsgBox(title, errMsg);
		}

		private void OnPropertyChanged(String name)
		{
			// Without subscribers no event is raised.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Refresh and Online tunnel from the root toward this control, while Reset and UserInput
		/// bubble from it upward.
		/// </summary>
		public static readonly RoutedEvent RefreshEvent = EventManager.RegisterRoutedEvent("RefreshEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(CtrlButtonsUserControl ));
		public static readonly RoutedEvent OnlineEvent = EventManager.RegisterRoutedEvent("OnlineEvent", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(CtrlButtonsUserControl ));
		public static readonly RoutedEvent ResetEvent = EventManager.RegisterRoutedEvent("ResetEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CtrlButtonsUserControl ));
		public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CtrlButtonsUserControl));

		public delegate void NextPrimeDelegate();

		private DebugLog m_debugLog;
		private SensorSystem m_sensorSystem;
        private SerialConnector m_serialConnector;
		private uint m_baudRate = 0;
		private List<ComboBoxItemString> m_comPortList = new List<ComboBoxItemString>();
		/// <summary>
		/// The baud rate combo index (0 or 1), kept in step by the BaudRate getter and the
		/// selection handler.
		/// </summary>
		private uint m_baudRateId = 0;
		/// <summary>
		/// Pending-change flags set by the selection handlers and cleared by connectButton_Click.
		/// </summary>
		private bool m_comPortChanged = false;
		private bool m_baudRateChanged = false;
		private bool m_ranging = false;
		/// <summary>
		/// Limits the notifications and auto-connect in loaded to the first load.
		/// </summary>
		private bool m_firstTime = true;
		private bool m_resetClicked = false;
		/// <summary>
		/// The last online state seen by ApplicationOnline, used to detect a flip.
		/// </summary>
		private bool m_online = false;
		private bool m_visible = false;
	}
}
