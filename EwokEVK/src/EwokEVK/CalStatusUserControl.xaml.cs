/*
 * A WPF user control that shows one calibration status row with three items (reference SPAD,
 * crosstalk and offset), each with a label, a tooltip and a status brush held in dependency
 * properties. The constructor makes the control its own DataContext, so the markup binds straight
 * to these properties. setSigmaDelta swaps the grid columns of the offset and crosstalk pairs, and
 * m_sigmaDelta remembers the current order.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for CalStatusUserControl.xaml
    /// </summary>
    public partial class CalStatusUserControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        // Now fire the property changed event 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. Each call builds new event args
        /// and keeps them in m_propertyChangedEvArgs before invoking the handlers.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                m_propertyChangedEvArgs = new PropertyChangedEventArgs(name);
                PropertyChanged(this, m_propertyChangedEvArgs);
            }
        }
        /// <summary>
        /// Holds the args from the most recent notification; it starts with an empty property name.
        /// </summary>
        private PropertyChangedEventArgs m_propertyChangedEvArgs = new PropertyChangedEventArgs("");

        /// <summary>
        /// Defaults to false and is registered without a change callback. Setting this property
        /// therefore does not move any columns; only setSigmaDelta does.
        /// </summary>
        public static readonly DependencyProperty SigmaDeltaProperty =
           DependencyProperty.Register("SigmaDelta", typeof(bool), typeof(CalStatusUserControl), new PropertyMetadata(false));

        public static readonly DependencyProperty TitleProperty =
       DependencyProperty.Register("Title", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
       );

        public static readonly DependencyProperty RefSpadLabelProperty =
       DependencyProperty.Register("RefSpadLabel", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
       );

        public static readonly DependencyProperty RefSpadStatusTooltipProperty =
       DependencyProperty.Register("RefSpadStatusTooltip", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
       );

        public static readonly DependencyProperty XTalkLabelProperty =
DependencyProperty.Register("XTalkLabel", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
);

        public static readonly DependencyProperty XTalkStatusTooltipProperty =
DependencyProperty.Register("XTalkStatusTooltip", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
);

        public static readonly DependencyProperty OffsetLabelProperty =
DependencyProperty.Register("OffsetLabel", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
);
        public static readonly DependencyProperty OffsetStatusTooltipProperty =
DependencyProperty.Register("OffsetStatusTooltip", typeof(String), typeof(CalStatusUserControl), new PropertyMetadata("")
);

        /// <summary>
        /// The three status brushes default to null, so nothing is painted from them until a caller
        /// assigns a brush.
        /// </summary>
        public static readonly DependencyProperty RefSpadStatusColorProperty =
 DependencyProperty.Register("RefSpadStatusColor", typeof(SolidColorBrush), typeof(CalStatusUserControl), new PropertyMetadata(null));

        public static readonly DependencyProperty XTalkStatusColorProperty =
DependencyProperty.Register("XTalkStatusColor", typeof(SolidColorBrush), typeof(CalStatusUserControl), new PropertyMetadata(null));

        public static readonly DependencyProperty OffsetStatusColorProperty =
DependencyProperty.Register("OffsetStatusColor", typeof(SolidColorBrush), typeof(CalStatusUserControl), new PropertyMetadata(null));

        /// <summary>
        /// Tracks which column order is applied, separately from the SigmaDelta dependency
        /// property. It starts false, so a first setSigmaDelta(false) call leaves the layout
        /// defined in the markup unchanged.
        /// </summary>
        bool m_sigmaDelta = false;

        public delegate void NextPrimeDelegate();

        public CalStatusUserControl()
        {
            InitializeComponent();
            // Bindings in the markup that name no source resolve against this control's own
            // dependency properties. A DataContext set on the control from outside would replace
            // this one.
            this.DataContext=this;
        }

        public void loaded(object sender, RoutedEventArgs e)
        {

        }

        public void setSigmaDelta(bool sigmaDelta)
        {
            // Returns early when the requested mode is already applied, so repeated calls do not
            // touch the grid.
            if (m_sigmaDelta != sigmaDelta)
            {
                m_sigmaDelta = sigmaDelta;
                if (m_sigmaDelta)
                {
                    // With sigma-delta on, offset takes columns 3 and 4 and crosstalk takes 5 and
                    // 6. With it off, as in the else branch, crosstalk takes 3 and 4 and offset
                    // takes 5 and 6. Columns below 3 are never changed here.
                    Grid.SetColumn(offsetlabel, 3);
                    Grid.SetColumn(offsetstatus, 4);
                    Grid.SetColumn(xtalklabel, 5);
                    Grid.SetColumn(xtalkstatus, 6);
                }
                else
                {
                    Grid.SetColumn(xtalklabel, 3);
                    Grid.SetColumn(xtalkstatus, 4);
                    Grid.SetColumn(offsetlabel, 5);
                    Grid.SetColumn(offsetstatus, 6);
                }
            }
        }

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. WPF bindings set dependency
        /// properties directly and do not go through these setters, so logic added here would not
        /// run for bound updates.
        /// </summary>
        public bool SigmaDelta
        {
            get { return (bool)GetValue(SigmaDeltaProperty); }
            set { SetValue(SigmaDeltaProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string RefSpadLabel
        {
            get { return (string)GetValue(RefSpadLabelProperty); }
            set { SetValue(RefSpadLabelProperty, value); }
        }

        public string XTalkLabel
        {
            get { return (string)GetValue(XTalkLabelProperty); }
            set { SetValue(XTalkLabelProperty, value); }
        }

        public string OffsetLabel
        {
            get { return (string)GetValue(OffsetLabelProperty); }
            set { SetValue(OffsetLabelProperty, value); }
        }

        public string RefSpadStatusTooltip
        {
            get { return (string)GetValue(RefSpadStatusTooltipProperty); }
            set { SetValue(RefSpadStatusTooltipProperty, value); }
        }

        public string XTalkStatusTooltip
        {
            get { return (string)GetValue(XTalkStatusTooltipProperty); }
            set { SetValue(XTalkStatusTooltipProperty, value); }
        }

        public string OffsetStatusTooltip
        {
            get { return (string)GetValue(OffsetStatusTooltipProperty); }
            set { SetValue(OffsetStatusTooltipProperty, value); }
        }

        /// <summary>
        /// Casts the stored value back to SolidColorBrush. A brush of any other type cannot reach
        /// this getter, because registration limits the property to that type.
        /// </summary>
        public System.Windows.Media.SolidColorBrush RefSpadStatusColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(RefSpadStatusColorProperty); }
            set { SetValue(RefSpadStatusColorProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush XTalkStatusColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(XTalkStatusColorProperty); }
            set { SetValue(XTalkStatusColorProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush OffsetStatusColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(OffsetStatusColorProperty); }
            set { SetValue(OffsetStatusColorProperty, value); }
        }
    }
}
