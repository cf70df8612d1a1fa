using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Threading;
using GuiUtilities;
using SensorModel;
using Utilities;
using System.Windows.Markup;


namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for DataLogTabUserControl.xaml
    /// </summary>
    public partial class DataLogTabUserControl : UserControl, INotifyPropertyChanged
    {
        // CONSTANTS

        private const string cDataLogDir = "\\DataLog";

        private const int cYaxisMargin = 5;

        ////CLASS PRIVATE DATA
        private SensorSystem m_sensorSystem;

        //specialized ctrl
        private CheckBoxHelper    m_dynamicDataLogHelper;

        private DebugLog          m_debugLog;

        /// <summary>
        /// class property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// class property changed event handler
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(string name)
        {
            // No subscribers means no bindings are attached yet, so there is nothing to notify.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        //log data control                
        private bool m_logData = false;
        private bool m_file1Selected = false;
        private bool m_file2Selected = false;
        private bool m_merged        = false;
        
        //default data file path
        private string m_defaultFilePath = "";

        private Dictionary<DisplayId, DataLogDisplay> m_display = new Dictionary<DisplayId, DataLogDisplay>();

        /// <summary>
        /// route event data log
        /// </summary>
        public static readonly RoutedEvent DataLogEvent = EventManager.RegisterRoutedEvent("DataLogEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DataLogTabUserControl));
        /// <summary>
        /// route event data log selected button
        /// </summary>
        public event RoutedEventHandler DataLogSelect
        {
            add { AddHandler(DataLogEvent, value); }
            remove { RemoveHandler(DataLogEvent, value); }
            
        }

        /// <summary>
        /// route event start log
        /// track I2C
        /// </summary>
        public static readonly RoutedEvent I2cLogEvent = EventManager.RegisterRoutedEvent("I2cLogEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DataLogTabUserControl));
        /// <summary>
        /// route event start log I2C
        /// </summary>
        public event RoutedEventHandler I2cLogSelect
        {
            add { AddHandler(I2cLogEvent, value); }
            remove { RemoveHandler(I2cLogEvent, value); }

        }

        public delegate void NextPrimeDelegate();

        /// <summary>
        /// constructor
        /// </summary>
        public DataLogTabUserControl()
        {
            // In the designer, the singletons, logging and InitializeComponent are all skipped,
            // which leaves m_display empty.
            if (false == GuiUtility.IsInDesignerMode)
            {                
                m_sensorSystem = SensorSystem.GetSensorSystem();
                m_debugLog = DebugLog.GetDebugLog("");

                m_debugLog.writeLine(Utility.methodName());
                InitializeComponent();
                // Must follow InitializeComponent; the named plotters and stacks are null before
                // it runs. The dictionary always holds exactly these two keys.
                m_display.Add(DisplayId.Display1, new DataLogDisplay(data_plotter1,data_innerplotter1,CheckBoxStack1));
                m_display.Add(DisplayId.Display2, new DataLogDisplay(data_plotter2, data_innerplotter2, CheckBoxStack2));

                // The XAML bindings resolve against this control's properties. They refresh only
                // through OnPropertyChanged, because the values are computed.
                this.DataContext = this;
            }
        }

        /// <summary>
        /// loaded init data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void loaded(object sender, RoutedEventArgs e)
        {
            if (false == GuiUtility.IsInDesignerMode)
            {
                //gui state
                OnPropertyChanged("File2Enabled");
                OnPropertyChanged("File1Visibility");
                OnPropertyChanged("File2Visibility");

                //dynamic data log
                m_dynamicDataLogHelper = new CheckBoxHelper(this.dynamicdatalog, m_sensorSystem.DynamicDataLogSetting);
                dynamicdatalog.IsChecked = m_dynamicDataLogHelper.value();
            }
        }

        /// <summary>
        /// set default data file path
        /// </summary>
        /// <param name="path"></param>
        public void setDefaultDataPath(string path)
        {           
            m_defaultFilePath = path;
        }
        /// <summary>
        /// log on/off control
        /// </summary>
        public bool LogData
        {
            get { return m_logData; }
            private set { m_logData = value; }
        }

        /// <summary>
        /// log button enable/disable control from parent
        /// </summary>
        public bool LogDataEnabled
        {
            // This passes straight through to the log checkbox and raises no property change.
            get { return this.chkLogBbData.IsEnabled; }
            set { this.chkLogBbData.IsEnabled = value; }
        }
       
        /// <summary>
        /// File 1 visibility binding control
        /// </summary>
        public Visibility File1Visibility
        {
            get {
        
                Visibility vis = Visibility.Collapsed;
                if (m_file1Selected)
                {
                    vis = Visibility.Visible;
                }

                return vis; 
            }
            // The value is computed from the selection flags, so a setter has nothing to store.
            private set { ;}
        }

        /// <summary>
        /// File 2 visibility binding control
        /// </summary>
        public Visibility File2Visibility
        {
            get
            {
                //resize the display2 row together with the visibility
                Visibility vis = Visibility.Collapsed;
                if ((m_file2Selected)&&(false == m_merged))
                {
                    vis = Visibility.Visible;
                    // Reading this property also resizes the second grid row: a star height shares
                    // space with display 1, while an auto height lets the collapsed row shrink so
                    // display 1 fills the tab. Raising "File2Visibility" is therefore what resizes
                    // the row.
                    display2.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    display2.Height = new GridLength(1, GridUnitType.Auto);
                }

                return vis;
            }
            private set { ;}
        }

        /// <summary>
        /// File2 enabled  binding control
        /// </summary>
        public bool File2Enabled
        {
            get { return m_file1Selected; }
            private set { ;}
        }

        /// <summary>
        /// Two files displayes
        /// </summary>
        public bool TwoFilesDisplayed
        {
            get { return m_file2Selected; }
            private set { ;}
        }

        /// <summary>
        /// enable dual axis
        /// </summary>
        public bool DualAxis1Enabled
        {
            get { return m_display[DisplayId.Display1].DualAxisEnabled; }
            private set { ;}
        }

        /// <summary>
        /// enable dual axis
        /// </summary>
        public bool DualAxis2Enabled
        {
            // Display 2 is hidden while merged, so its dual axis box is disabled regardless of the
            // display's own state.
            get { return ((m_display[DisplayId.Display2].DualAxisEnabled)&&(false == m_merged)); }
            private set { ;}
        }

        /// <summary>
        /// event handler log data check
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logSystemData_Checked(object sender, RoutedEventArgs e)
        {
            // The event is raised before the flag changes, so handlers reading LogData still see
            // the previous state.
            BoolEventArgs ev = new BoolEventArgs(DataLogEvent, true);
            this.RaiseEvent(ev);
            m_logData = true;

        }

        /// <summary>
        /// event handlet logd data unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logSystemData_Unchecked(object sender, RoutedEventArgs e)
        {
            BoolEventArgs ev = new BoolEventArgs(DataLogEvent, false);
            this.RaiseEvent(ev);
            m_logData = false;
        }

        /// <summary>
        /// event handler I2C log checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logI2cData_Checked(object sender, RoutedEventArgs e)
        {
            BoolEventArgs ev = new BoolEventArgs(I2cLogEvent, true);
            this.RaiseEvent(ev);
        }

        /// <summary>
        /// event handler I2C log unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logI2cData_Unchecked(object sender, RoutedEventArgs e)
        {
            BoolEventArgs ev = new BoolEventArgs(I2cLogEvent, false);
            this.RaiseEvent(ev);
        }

        private void dynamicLog_Checked(object sender, RoutedEventArgs e)
        {
            //use the argment passed
            //since we want to act if the user actually does something
            //the helper prevents multiple calls
            //true close, crazy way of saying the control is checked 
            //to start an action
            m_dynamicDataLogHelper.update(true);            
        }

        private void dynamicLog_Unchecked(object sender, RoutedEventArgs e)
        {
            //use the argument passed
            //since we want to act if the user actually does something
            //the helper prevents multiple calls
            //false close, crazy way of saying the control is unchecked to stop an action           
            m_dynamicDataLogHelper.update(false);

        }        

        private void merge_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set before the notifications because the File2Visibility and DualAxis2Enabled
                // getters read it. If appending throws, the flag stays set.
                m_merged = true;
                OnPropertyChanged("File2Visibility");
                OnPropertyChanged("DualAxis2Enabled");

                m_display[DisplayId.Display1].appendDisplay(m_display[DisplayId.Display2].Csv,new RoutedEventHandler(check1_Click));
            }
            catch (Exception)
            {
            }
        }

        private void merge_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Computed while the merged boxes are still in stack 1. If merging added one box
                // per file 2 column, the difference is file 1's own box count; for example, 7
                // boxes after merging a file with 3 gives 4.
                int diff = CheckBoxStack1.Children.Count - CheckBoxStack2.Children.Count;
                m_display[DisplayId.Display1].truncateCheckBoxes(diff);
                // The flag is cleared only after truncating, so if truncating throws, the control
                // stays in merged mode and the exception is swallowed.
                m_merged = false;
                OnPropertyChanged("File2Visibility");
                OnPropertyChanged("DualAxis2Enabled");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// dual Axis file 1 checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dualaxis1_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                m_display[DisplayId.Display1].DualAxis();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// dual axis file 1 unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dualaxis1_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                m_display[DisplayId.Display1].SingleAxis();                
            }
            catch (Exception)
            {
            }

        }       

        /// <summary>
        /// dual axis file 2 checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dualaxis2_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                m_display[DisplayId.Display2].DualAxis();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// dual axis file 2 unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dualaxis2_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                m_display[DisplayId.Display2].SingleAxis();
            }
            catch (Exception)
            {
            }

        }

        private void openfile1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //get filename
                string filePath = "";
                string dir = Utility.appDataDir(SensorId.DeviceName);
                // False when no file is chosen, in which case the selection flags and displays are
                // left unchanged.
                bool rc = Utility.getTextFile(ref filePath, dir, ".csv");
                if (rc)
                {
                    //chk file 1 before file 2, so indicate file 1 selected
                    m_file1Selected = true;
                    OnPropertyChanged("File2Enabled");
                    OnPropertyChanged("File1Visibility");

                    // Unmerge while display 1 still holds the previous file's boxes.
                    mergelog.IsChecked   = false;

                    m_display[DisplayId.Display1].openCsvFile(filePath, new RoutedEventHandler(check1_Click));                    

                    //clear log state
                    dualaxis1.IsChecked  = false;                                       


                }


            }
            catch (Exception ex)
            {
                // The exception message is shown, and the selection flags set earlier keep their
                // new values.
                MsgBox msgbox = new MsgBox(SensorId.DeviceName + " Failure", "Ok", ex.Message, "Cancel");
                msgbox.ShowDialog();

            }
        }

        private void openfile2_Click(object sender, RoutedEventArgs e)
        {
           
            try
            {
                //get filename
                string filePath = "";
                string dir = Utility.appDataDir(SensorId.DeviceName);
                bool rc = Utility.getTextFile(ref filePath, dir, ".csv");
                if (rc)
                {                  
                    m_file2Selected = true;
                    OnPropertyChanged("File2Visibility");
                    OnPropertyChanged("TwoFilesDisplayed");

                    // Unmerge while display 2 still holds the previously merged file's boxes.
                    mergelog.IsChecked   = false;


                    m_display[DisplayId.Display2].openCsvFile(filePath, new RoutedEventHandler(check2_Click));

                    //clear log state                    
                    dualaxis2.IsChecked  = false;                  


                    
                }


            }
            catch (Exception ex)
            {
                MsgBox msgbox = new MsgBox(SensorId.DeviceName + " Failure", "Ok", ex.Message, "Cancel");
                msgbox.ShowDialog();

            }
        }

        /// <summary>
        /// gets the file name
        /// </summary>
        /// <returns></returns>
        private bool? getFile(out string filename)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.FileName = "Document"; // Default file name
            dlg.DefaultExt = ".csv"; // Default file extension
            dlg.Filter = "CSV documents (.csv)|*.csv"; // Filter files by extension

            //set inits dir to log file dir
            string appDataPath = Utility.appDataDir(SensorId.DeviceName) + cDataLogDir;          
            // The dialog opens in the DataLog folder under the device's application data
            // directory.
            dlg.InitialDirectory = appDataPath;

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results 
            filename = "";
            // The filename stays empty unless the dialog returns true, and the result is null or
            // false on cancel.
            if (result == true)
            {
                // Open document 
                filename = dlg.FileName;                
            }

            return result;
        }


        private void check1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox ck;
                // Holds null when the click source is not a CheckBox.
                ck = e.Source as CheckBox;               
                m_display[DisplayId.Display1].CheckBoxClick(ref ck);

                //update the visiblity of check box axis
                OnPropertyChanged("DualAxis1Enabled");

                // Setting IsChecked to false raises dualaxis1_Unchecked, which returns display 1
                // to a single axis.
                if (m_display[DisplayId.Display1].ClearDualAxis)
                {
                    //clear the GUI control if the expand button was selected and check box clicked
                    dualaxis1.IsChecked =  false;
                   
                }

            }
            catch (Exception ex)
            {
                MsgBox msgbox = new MsgBox(SensorId.DeviceName + " Failure", "Ok", ex.Message, "Cancel");
                msgbox.ShowDialog();

            }
        }

        private void check2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox ck;
                ck = e.Source as CheckBox;

                // While merged, display 2 is collapsed and display 1 holds both logs, so the click
                // is applied to display 1 and its dual axis control.
                if (m_merged)
                {
                    m_display[DisplayId.Display1].CheckBoxClick(ref ck);

                    //update the visiblity of check box axis
                    OnPropertyChanged("DualAxis1Enabled");

                    if (m_display[DisplayId.Display1].ClearDualAxis)
                    {
                        dualaxis1.IsChecked =  false;                       
                    }
                }
                else
                {
                    m_display[DisplayId.Display2].CheckBoxClick(ref ck);

                    //update the visiblity of check box axis
                    OnPropertyChanged("DualAxis2Enabled");

                    // Setting IsChecked to false raises dualaxis2_Unchecked, which returns display
                    // 2 to a single axis.
                    if (m_display[DisplayId.Display2].ClearDualAxis)
                    {
                        //clear the GUI control if the expand button was selected and check box clicked
                        dualaxis2.IsChecked =  false;                       
                    }
                }

            }
            catch (Exception ex)
            {
                MsgBox msgbox = new MsgBox(SensorId.DeviceName + " Failure", "Ok", ex.Message, "Cancel");
                msgbox.ShowDialog();

            }
        }

        /// <summary>
        /// reset class data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clear_Click(object sender, RoutedEventArgs e)
        {

            // The flags are reset before the boxes are cleared. Any Unchecked handlers raised
            // below therefore see an unmerged state, and they run before the displays are cleared.
            m_file1Selected = false;
            m_file2Selected = false;
            m_merged = false;          
            
            mergelog.IsChecked =    false;           
            dualaxis1.IsChecked =   false;           
            dualaxis2.IsChecked =   false;

            m_display[DisplayId.Display1].clear();
            m_display[DisplayId.Display2].clear();

            // Raised after both displays are cleared, so the computed getters reflect the empty
            // state.
            OnPropertyChanged("File2Enabled");
            OnPropertyChanged("File1Visibility");
            OnPropertyChanged("File2Visibility");
            OnPropertyChanged("TwoFilesDisplayed");
            OnPropertyChanged("DualAxis1Enabled");
            OnPropertyChanged("DualAxis2Enabled");
        }
    }
}
