/*
 * Routed event arguments carrying a SensorModel.Mode value, set at construction and read-only
 * afterwards.
 */
using System.Windows;

namespace EwokEVK
{
    public class ModeEventArgs : RoutedEventArgs
    {
        public SensorModel.Mode OperationalMode { get; private set; }
        public ModeEventArgs(RoutedEvent routedEvent, SensorModel.Mode mode) : base(routedEvent)
        {
            OperationalMode = mode;
        }
    }
}
