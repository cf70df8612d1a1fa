using System.ComponentModel;

namespace EwokEVK
{
    /// <summary>
    /// When a value is changed this contains a new value and gets passed to different views
    /// </summary>
    public class ViewModelEnum : INotifyPropertyChanged
    {
        Lighting _lightingEnum = Lighting.Office; //default value

        /// <summary>
        /// Contains the current lighting condition
        /// </summary>
        public Lighting LightingEnum
        {

            get
            {
                return _lightingEnum;
            }
            set
            {
                // Only a real change raises PropertyChanged, so assigning the same value leaves
                // bound views untouched.
                if (_lightingEnum != value)
                {
                    _lightingEnum = value;
                    NotifyPropertyChanged("LightingEnum");
                }
            }
        }

        /// <summary>
        /// This is used to send the notifications to other views
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // The event is null when nothing subscribes, and the check avoids invoking it then.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Data is Ambient in-use
        /// </summary>
        public enum Lighting
        {
            /// <summary>
            /// Numbering starts at 1, so default(Lighting), which is 0, is neither member. The
            /// field initialiser avoids that value.
            /// </summary>
            Outdoors = 1,
            Office,
        };
    }
}
