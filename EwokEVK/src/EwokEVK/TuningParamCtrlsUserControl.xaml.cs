namespace EwokEVK
{
	/// <summary>
	/// Interaction logic for TuningParamCtrlsUserControl.xaml
	/// </summary>
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;

	using API;
	using global::GuiUtilities;
	using global::SensorModel;
	using global::Utilities;

	public partial class TuningParamCtrlsUserControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{

		public TuningParamCtrlsUserControl()
		{
			try
			{
				// get current sensor System object
				m_sensorSystem = SensorSystem.GetSensorSystem();
				m_debugLog = DebugLog.GetDebugLog("");
				m_debugLog.writeLine(Utility.methodName());

				m_rangeSettings = m_sensorSystem.rangeSettings();
				m_generalSettings = m_sensorSystem.generalSettings();
				// Settings are fetched before InitializeComponent because InitialiseControls binds
				// the inputs to them.
				InitializeComponent();
				this.DataContext = this;
				InitialiseControls();
			}
			catch (Exception)
			{
				throw;
			}
		}

		#region controls initialisation , update and event handling
		/// <summary>
		/// Initial Controls
		/// </summary>
		public void InitialiseControls()
		{
			// Both inputs are bound to the shared range settings, which performTuningParamSetting
			// later reads.
			tuningparamid.Initialise(m_rangeSettings.TuningParamID);
			tuningparameter.Initialise(m_rangeSettings.TuningParam);
			tuningparameter.UserInputEventHandler += userInputAction;
			tuningparamid.UserInputEventHandler += userInputAction;
			// The override checkbox is hidden for both inputs; these values are always used as
			// entered.
			tuningparamid.OverrideCheckboxVisibility(false);
			tuningparameter.OverrideCheckboxVisibility(false);
		}

		/// <summary>
		/// handler for the set tuning parameter button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void setTuningParam_Click(object sender, RoutedEventArgs e)
		{
			getTuningParamSetter().run();
		}

		/// <summary>
		/// get tuning parameter setter object
		/// create one if necessary
		/// </summary>
		/// <returns></returns>
		private ThreadExecution getTuningParamSetter()
		{
			// The setter is created lazily once and reused, so repeated clicks share one
			// background executor bound to the application dispatcher.
			if (m_tuningParamSetter == null)
				m_tuningParamSetter = new ThreadExecution(Application.Current.Dispatcher, new ThreadExecution.ExecutionDelegate(performTuningParamSetting), new DelegateBoolArg(setTuningParamSettingComplete), new ReportErrorDelegate(reportError));
			return m_tuningParamSetter;
		}

		/// <summary>
		/// invoke set tuning parameter operation
		/// </summary>
		private void performTuningParamSetting()
		{
			// The busy flag is set before the sensor call so the Set button, bound to
			// NotSettingTuningParam, is disabled during the operation.
			m_settingTuningParam = true;
			refresh();
			// ID and value are read from range settings at execution time, so they reflect the
			// inputs as they stand when the run starts.
			m_sensorSystem.AutoCal.setTuningParameter(m_rangeSettings.TuningParamID.getVal(), m_rangeSettings.TuningParam.getVal());
		}

		/// <summary>
		/// invoke on completion of set tuning param operation
		/// </summary>
		/// <param name="complete"></param>
		private void setTuningParamSettingComplete(bool complete)
		{
			// Clears the busy flag whatever the outcome value, re-enabling the Set button.
			m_settingTuningParam = false;
			refresh();
		}

		/// <summary>
		/// produce an error message
		/// stopping current operation
		/// </summary>
		/// <param name="title"></param>
		/// <param name="errMsg"></param>
		public void reportError(string title, string errMsg)
		{
			// On error the busy flag is also cleared, otherwise the Set button would stay
			// disabled.
			GuiUtility.commonErrorMsgBox(title, errMsg);
			//stopping current operation
			m_settingTuningParam = false;
			refresh();
		}

		public void start()
		{
		}

		/// <summary>
		/// stop the calibration controls
		/// (called when comms is reset)
		/// </summary>
		public void stop()
		{
		}

		public void resume()
		{
		}

		/// <summary>
		/// this method is invoked when the control is loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				refresh();
			}
			catch (Exception ex)
			{
				Utility.commonErrorMsgBox(SensorId.DeviceName + " Failure", ex.Message);
			}
		}

		/// <summary>
		/// bindings are used to display current settings
		/// </summary>
		/// <param name="rangeData"></param>
		public void displayData(ref List<RangeData> rangeData)
		{
		}

		/// <summary>
		/// handler for user input events
		/// </summary>
		public event RoutedEventHandler UserInputAction
		{
			add { this.AddHandler(UserInputEvent, value); }
			remove { this.RemoveHandler(UserInputEvent, value); }
		}

		/// <summary>
		/// capture and propagate event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void userInputAction(object sender, RoutedEventArgs e)
		{
			string name = ((System.Windows.Controls.UserControl)sender).Name;
			// Bindings are refreshed before the event is passed on, so listeners see updated
			// enabled state.
			refresh();
			notifyUserInputEvent(name);
		}

		/// <summary>
		/// to notify change to the input
		/// </summary>
		private void notifyUserInputEvent()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(TuningParamCtrlsUserControl.UserInputEvent);
			RaiseEvent(newEventArgs);
		}

		private void notifyUserInputEvent(string msg)
		{
			StringEventArgs newEventArgs = new StringEventArgs(TuningParamCtrlsUserControl.UserInputEvent, msg);
			RaiseEvent(newEventArgs);

		}

		public void refresh()
		{
			OnPropertyChanged("ApplicationOnline");
			OnPropertyChanged("NotSettingTuningParam");
		}

		public bool ApplicationOnline
		{
			get
			{
				bool online = false;
				if (m_sensorSystem != null)
				{
					online = !m_sensorSystem.Offline;
				}
				return online;
			}
			set { }
		}

		public bool NotSettingTuningParam
		{
			get { return !m_settingTuningParam; }
		}
		/// <summary>
		/// dependency object property changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(String name)
		{
			if (PropertyChanged != null)
			{
				m_propertyChangedEvArgs = new PropertyChangedEventArgs(name);
				PropertyChanged(this, m_propertyChangedEvArgs);
			}
		}

		public bool Enabled
		{
			get
			{
				return (bool)GetValue(EnabledProperty);
			}
			set
			{
				SetValue(EnabledProperty, value);
			}
		}

		private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TuningParamCtrlsUserControl control = d as TuningParamCtrlsUserControl;
			// The static callback forwards to the instance; the as-cast yields null for other
			// types, which would throw here.
			control.OnEnabledChanged(e);
		}

		private void OnEnabledChanged(DependencyPropertyChangedEventArgs e)
		{
			bool newValue = (bool)(e.NewValue);
			// The Enabled dependency property mirrors straight onto IsEnabled, so binding Enabled
			// from a parent disables the whole panel.
			this.IsEnabled = newValue;
		}
		public Visibility ControlVisibility
		{
			get
			{
				return (Visibility)GetValue(ControlVisibilityProperty);
			}
			set
			{
				SetValue(ControlVisibilityProperty, value);
			}
		}

		private static void OnControlVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TuningParamCtrlsUserControl control = d as TuningParamCtrlsUserControl;
			control.OnControlVisibilityChanged(e);
		}

		private void OnControlVisibilityChanged(DependencyPropertyChangedEventArgs e)
		{
			Visibility newValue = (Visibility)(e.NewValue);
			// ControlVisibility is copied to Visibility, letting a parent bind visibility through
			// this property.
			this.Visibility = newValue;
		}
		#endregion

		#region Private Data Members

		public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TuningParamCtrlsUserControl));
		public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(TuningParamCtrlsUserControl), new PropertyMetadata(true, OnEnabledChanged));
		public static readonly DependencyProperty ControlVisibilityProperty = DependencyProperty.Register("ControlVisibility", typeof(Visibility), typeof(TuningParamCtrlsUserControl), new PropertyMetadata(Visibility.Visible, OnControlVisibilityChanged));
		private const string cStdErrMsg = "\nPlease re-connect the device and restart this application.";

		private SensorSystem m_sensorSystem;
		private RangeSettings m_rangeSettings;
		private GeneralSettings m_generalSettings;
		private ThreadExecution m_tuningParamSetter;
		private DebugLog m_debugLog;
		private bool m_settingTuningParam = false;
		private PropertyChangedEventArgs m_propertyChangedEvArgs = new PropertyChangedEventArgs("");

		#endregion

	}
}
