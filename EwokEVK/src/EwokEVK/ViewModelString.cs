using System.ComponentModel;

namespace EwokEVK
{
    /// <summary>
    /// When a value is changed this contains a new value and gets passed to different views
    /// </summary>
    public class ViewModelString : INotifyPropertyChanged
    {
        string _lightingString = "Outdoors"; //default value

        /// <summary>
        /// Contains the current lighting conditions in string format
        /// </summary>
        public string LightingString
        {
            get
            {
                return _lightingString;
            }
            set
            {
                // Strings compare by value, ordinal and case-sensitive, so "outdoors" counts as a
                // change from "Outdoors" and notifies views. Null is accepted and notified like
                // any other value.
                if (_lightingString != value)
                {
                    _lightingString = value;
                    NotifyPropertyChanged("LightingString");
                }
            }
        }

        /// <summary>
        /// This is used to send the notifications to other views
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
