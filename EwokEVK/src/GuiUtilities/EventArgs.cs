using System.Windows;

namespace GuiUtilities
{
    /// <summary>
    /// Routed event carrying an on/off state (online, developer mode, logging).
    /// </summary>
    public class BoolEventArgs : RoutedEventArgs
    {
        public bool Enabled { get; private set; }

        public BoolEventArgs(RoutedEvent routedEvent, bool enabled) : base(routedEvent)
        {
            Enabled = enabled;
        }
    }

    /// <summary>
    /// Routed event carrying a message, usually the name of the control that changed.
    /// </summary>
    public class StringEventArgs : RoutedEventArgs
    {
        public string Msg { get; private set; }

        public StringEventArgs(RoutedEvent routedEvent, string msg) : base(routedEvent)
        {
            Msg = msg;
        }
    }

    /// <summary>
    /// Routed event carrying an integer value.
    /// </summary>
    public class IntEventArgs : RoutedEventArgs
    {
        public int Value { get; private set; }

        public IntEventArgs(RoutedEvent routedEvent, int value) : base(routedEvent)
        {
            Value = value;
        }
    }
}
