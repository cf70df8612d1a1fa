using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace GuiUtilities
{
    /// <summary>
    /// Common helpers shared by the GUI controls: designer test, error box and the status colours.
    /// </summary>
    public static class GuiUtility
    {
        /// <summary>
        /// Line colour for plain data traces.
        /// </summary>
        public static readonly Color cStBlack = Colors.Black;

        /// <summary>
        /// DesignMode test. The designer overrides this property's default metadata, so reading the
        /// default needs no instance and is true only inside the designer.
        /// </summary>
        public static bool IsInDesignerMode
        {
            get
            {
                return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }

        /// <summary>
        /// Common error handling: the model's error box.
        /// </summary>
        public static void commonErrorMsgBox(string title, string msg)
        {
            Utilities.Utility.commonErrorMsgBox(title, msg);
        }

        /// <summary>
        /// Status brushes. Each call returns a new brush, so a caller may change the one it gets.
        /// </summary>
        public static SolidColorBrush stGreenBrush()
        {
            return new SolidColorBrush(Colors.LimeGreen);
        }

        public static SolidColorBrush stRedBrush()
        {
            return new SolidColorBrush(Colors.Red);
        }

        public static SolidColorBrush stSoftRedBrush()
        {
            return new SolidColorBrush(Colors.LightCoral);
        }

        public static SolidColorBrush stYellowBrush()
        {
            return new SolidColorBrush(Colors.Yellow);
        }

        public static SolidColorBrush stLightBlueBrush()
        {
            return new SolidColorBrush(Colors.LightBlue);
        }
    }
}
