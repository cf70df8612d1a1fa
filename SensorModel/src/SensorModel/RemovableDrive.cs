/*
 * Holds a drive identifier and its label as two settable strings, which start empty rather than
 * null.
 */
namespace SensorModel
{
    public class RemovableDrive
    {
        string drive;
        string label;

        public string Drive
        {
            get { return drive;}
            set { drive = value; }
        }

        public string Label
        {
            get {return label;}
            set { label = value;}
        }

        /// <summary>
        /// Both properties begin as empty strings, but the setters accept any value, including
        /// null.
        /// </summary>
        public RemovableDrive()
        {
            Drive = "";
            Label = "";
        }
    }
}
