/*
 * Lets the user choose stored calibration data files and delete them. On load the window refreshes
 * the file list held by the shared sensor system's calibration data. It then rebuilds a column of
 * check boxes, one row per file, each bound two-way to that file's Delete flag. The delete command
 * asks for confirmation, deletes the marked files through the calibration object, and rebuilds the
 * column so the rows match the shorter list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using GuiUtilities;
using System.ComponentModel;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for CalManagementWindow.xaml
    /// </summary>
    public partial class CalManagementWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        SensorModel.SensorSystem m_sensorSystem;
        PropertyChangedEventArgs m_propertyChangedEvArgs = new PropertyChangedEventArgs("");

        public delegate void NextPrimeDelegate();

        public CalManagementWindow()
        {
            // The sensor system is fetched before InitializeComponent and DataContext is set after
            // it, so bindings to CalibrationDataTable find a source at once.
            m_sensorSystem = SensorModel.SensorSystem.GetSensorSystem();
            
            InitializeComponent();
            DataContext = this;
        }

        // member function for raising the PropertyChanged event
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                m_propertyChangedEvArgs = new PropertyChangedEventArgs(name);
                PropertyChanged(this, m_propertyChangedEvArgs);
            }
        }

        #region Cal data slots

        //! \{
        public void loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                m_sensorSystem.AutoCal.updateCalFileInfo();
                createCheckBoxes();
                OnPropertyChanged("DeleteFile");
            }
            catch (Exception)
            {
                
            }
        }
        #endregion

        /// <summary>
        /// Returns the live collection held by the calibration data, not a copy made here, so
        /// changes to its items show through the bindings.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<API.CalDataFile> CalibrationDataTable
        {
            get
            {
                return m_sensorSystem.AutoCal.Data.CalFileInfo;
            }
        }

        //! \}
        private void createCheckBoxes()
        {
            deletecheckboxes.Children.Clear();
            deletecheckboxes.RowDefinitions.Clear();

            System.Collections.ObjectModel.ObservableCollection<API.CalDataFile> l_files = m_sensorSystem.AutoCal.Data.CalFileInfo;

            RowDefinition rdHead = new RowDefinition();
            rdHead.Height = (new GridLength(30));
            deletecheckboxes.RowDefinitions.Add(rdHead);

            Border borderHdg = new Border() { Margin = new Thickness(0d), BorderThickness = new Thickness(1d) };
            Label label = new Label() { Content = "Delete", VerticalContentAlignment = VerticalAlignment.Bottom, Background = GuiUtility.stLightBlueBrush() };
            borderHdg.Child = label;
            Grid.SetRow(borderHdg, 0);
            deletecheckboxes.Children.Add(borderHdg);

            // Starts at 1 because row 0 holds the header; the binding index is therefore i - 1.
            for (int i = 1; i <= l_files.Count; i++)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = (new GridLength(25));
                deletecheckboxes.RowDefinitions.Add(rd);

                Border border = new Border() { Margin = new Thickness(0d), BorderThickness = new Thickness(1d) };
                CheckBox checkBox = new CheckBox()
                {
                    Content = "",
                    Margin = new Thickness(0d),
                    Padding = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                checkBox.UseLayoutRounding = false;
                System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
                binding.Source = this;
                binding.Path = new PropertyPath(string.Format("CalibrationDataTable[{0}].Delete", i - 1));
                // The PropertyChanged trigger with two-way mode writes each tick to the file's
                // Delete flag at once, so deleteMarkedFiles sees it without any save step.
                binding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                checkBox.SetBinding(CheckBox.IsCheckedProperty, binding);
                border.Child = checkBox;
                Grid.SetRow(border, i);
                deletecheckboxes.Children.Add(border);
            }
        }

        private void calDeleteFilesButton_Executed(object sender, RoutedEventArgs e)
        {
            try
            {
                bool ret = false;
                string caption = "All Selected files will be deleted.\nClick DELETE to proceed?";
                MsgBox deleteConfirmMsg = new MsgBox("Calibration Data Delete.", "Delete", caption, "Cancel");
                deleteConfirmMsg.ShowDialog();
                // DialogResult is nullable; if it is null, Value throws, and the catch below
                // reports it in an error box.
                ret = deleteConfirmMsg.DialogResult.Value;

                if(ret)
                {
                    m_sensorSystem.AutoCal.deleteMarkedFiles();
                    // The table notification and the checkbox rebuild follow the deletion so that
                    // the rows and their binding indexes match the new file count.
                    OnPropertyChanged("CalibrationDataTable");
                    createCheckBoxes();
                }
            }
            catch (Exception ex)
            {
                GuiUtility.commonErrorMsgBox("Ranging Sensor Failure", ex.Message);
            }
        }

        private void calDeleteFilesButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The delete command is always enabled, even when no file is marked.
            e.CanExecute = true;
        }
    }
}
