/*
 * Binds four numeric edge controls to their ROI settings and shows the SPAD rectangle, which is
 * read from a separate ROI setting. initialiseRoiControls must run before refresh, because refresh
 * reads m_roiSpads. After that, any edge edit refreshes all four edges and the rectangle, then
 * raises UserInputEvent for the host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using API;
using Utilities;

namespace EwokEVK
{
    /// <summary>
    /// Edits the four edges of an ROI and shows the SPAD rectangle they give.
    /// </summary>
    public partial class RoiCtrlsUserControl : UserControl
    {
        public static readonly RoutedEvent UserInputEvent = EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RoiCtrlsUserControl));

        private ObjectSetting<SPADArray> m_roiSpads;

        public RoiCtrlsUserControl()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler UserInputAction
        {
            add { AddHandler(UserInputEvent, value); }
            remove { RemoveHandler(UserInputEvent, value); }
        }

        public void initialiseRoiControls(ObjectSetting<SPADArray> roiSpads, NumericSetting<int> left, NumericSetting<int> right, NumericSetting<int> top, NumericSetting<int> bottom)
        {
            m_roiSpads = roiSpads;
            roileft.Initialise(left);
            roiright.Initialise(right);
            roitop.Initialise(top);
            roibottom.Initialise(bottom);
            // The handlers are added on each call, so calling initialiseRoiControls twice would
            // make one edit refresh and raise the event twice.
            roileft.UserInputEventHandler += userInputAction;
            roiright.UserInputEventHandler += userInputAction;
            roitop.UserInputEventHandler += userInputAction;
            roibottom.UserInputEventHandler += userInputAction;
        }

        public void refresh()
        {
            roileft.refresh();
            roiright.refresh();
            roitop.refresh();
            roibottom.refresh();
            SPADArray spads = m_roiSpads.getVal();
            // For example, the label reads "SPADs: row 2, column 3, 8 x 8".
            roispads.Content = String.Format("SPADs: row {0}, column {1}, {2} x {3}", spads.Row, spads.Col, spads.Width, spads.Height);
        }

        /// <summary>
        /// Each edge bounds the opposite one, so all four are re-read before the input is passed
        /// on.
        /// </summary>
        private void userInputAction(object sender, RoutedEventArgs e)
        {
            refresh();
            // The event bubbles, so a host can handle edits to all four edges with one handler.
            RaiseEvent(new RoutedEventArgs(UserInputEvent));
        }
    }
}
