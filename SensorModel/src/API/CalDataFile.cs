using System.Windows;
using System.IO;

namespace API
{
    /// <summary>
    /// This class defines a single calibration data file.
    /// </summary>
    public class CalDataFile
    {

        #region [ CONSTRUCTOR ]

        /// <summary>
        /// Turns a FileLoadInfo into display strings for one list row. fileLoadInfo must not be
        /// null, since every property is read from it.
        /// </summary>
        public CalDataFile(FileLoadInfo fileLoadInfo)
        {
            // FileName keeps only the last path segment for display. FilePath keeps the string
            // exactly as given.
            FileName = Path.GetFileName(fileLoadInfo.FileName);
            FilePath = fileLoadInfo.FileName;
            RangingMode = fileLoadInfo.RangingMode.ToString();

            // Multi zone files are labelled by their sub ROI name. Every other mode shows the ROI
            // rectangle.
            if (fileLoadInfo.RangingMode == VL53L1_SERIAL_COMMS_DLL.RangingMode.MultiZone)
            {
                Roi = fileLoadInfo.RoiMode.ToString();
            }
            else
            {
                // Doubled braces print literal braces. The order is left, right, top, bottom, so
                // left 0, right 15, top 15, bottom 0 gives "{0,15,15,0}".
                Roi = string.Format("{{{0},{1},{2},{3}}}", fileLoadInfo.Roi.left, fileLoadInfo.Roi.right, fileLoadInfo.Roi.top, fileLoadInfo.Roi.bottom);
            }
            
            // Uses the current culture's default date and time pattern, so the text varies by
            // locale.
            Timestamp = fileLoadInfo.FileTimestamp.ToString();
            DeviceId = fileLoadInfo.DeviceId;
            SensorSelection = fileLoadInfo.Sensor.ToString();

            Delete = false;

        }

        #endregion [ CONSTRUCTOR ]

        #region [ PROPERTIES ]

        /// <summary>
        /// Name of the cal file.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Path to file on disk.
        /// </summary>
        public string FilePath
        {
            get;
            set;
        }

        /// <summary>
        /// The ranging mode this data is for
        /// </summary>
        public string RangingMode
        {
            get;
            set;
        }

        /// <summary>
        /// The sub ROI this data is for
        /// </summary>
        public string RoiMode
        {
            get;
            set;
        }

        /// <summary>
        /// The ROI this data is for.
        /// </summary>
        public string Roi
        {
            get;
            set;
        }

        /// <summary>
        /// Timestamp of the cal date file.
        /// </summary>
        public string Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// The device ID  which this cal data is for.
        /// </summary>
        public string DeviceId
        {
            get;
            set;
        }

        /// <summary>
        /// The sensor this cal data was taken with.
        /// </summary>
        public string SensorSelection
        {
            get;
            set;
        }

        /// <summary>
        /// User can select this to erase.
        /// </summary>
        public bool Delete
        {
            get;
            set;
        }
        #endregion [ PROPERTIES ]

    }
}
