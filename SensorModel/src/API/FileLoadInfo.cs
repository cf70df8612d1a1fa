using System;
using System.Windows.Threading;
using System.IO;
using System.IO.Ports;
using System.Windows;
using static API.VL53L1_SERIAL_COMMS_DLL;
using Utilities;

namespace API
{
    /// <summary>
    /// Describes one calibration file found on disk, together with its validity. CalDataFile reads
    /// RoiMode when RangingMode is MultiZone and reads Roi for every other mode.
    /// </summary>
    public class FileLoadInfo
    {
        #region [ PROPERTIES ]

        /// <summary>
        /// Ranging mode for ROI file
        /// </summary>
        public RangingMode RangingMode
        {
            get;
            set;
        }

        /// <summary>
        /// Multi zone sub ROI.  Only valid for multi zone modes
        /// </summary>
        public RoiMode RoiMode
        {
            get;
            set;
        }

        /// <summary>
        /// Sensor file.
        /// </summary>
        public VL53L1Device Sensor
        {
            get;
            set;
        }

        /// <summary>
        /// ROI included in this file if any.
        /// </summary>
        public VL53L1_ROI Roi
        {
            get;
            set;
        }

        /// <summary>
        /// Device ID associated with this cal file if any.
        /// </summary>
        public string DeviceId
        {
            get;
            set;
        }

        /// <summary>
        ///  Timestamp associated with the file.
        /// </summary>
        public DateTime FileTimestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Validity of the file.
        /// </summary>
        public Utility.Status Status
        {
            get;
            set;
        }

        /// <summary>
        /// File name on disk
        /// </summary>
        public string FileName
        {
            get;
            set;
        }
        #endregion [ PROPERTIES ]

        #region [ CONSTRUCTORS ]
        /// <summary>
        /// Constructor for init with known parameters.
        /// 
        /// Use for nonstandard multi zone ROI
        /// </summary>
        /// <param name="rangingMode">Ranging mode for the cal data file</param>
        /// <param name="sensor">Sensor type used to get this data file</param>
        /// <param name="roi">ROI the datafile is associated with</param>
        /// <param name="fileName">name of the calibration file on disk</param>
        /// <param name="deviceId">Device ID of the sensor</param>
        /// <param name="fileTimestamp">Time file was created on</param>
        /// <param name="status">Status of the file in the system</param>
        public FileLoadInfo(RangingMode rangingMode, VL53L1Device sensor, VL53L1_ROI roi, string fileName, string deviceId, DateTime fileTimestamp, Utility.Status status)
        {
            // RoiMode is not set here and stays at the enum's zero value. CalDataFile displays
            // that value if rangingMode is MultiZone.
            RangingMode = rangingMode;
            Sensor = sensor;
            FileName = fileName;
            DeviceId = deviceId;
            FileTimestamp = fileTimestamp;
            Status = status;
            Roi = roi;
        }

        /// <summary>
        /// Constructor for init with known parameters.
        /// 
        /// Use for standard ROI
        /// </summary>
        /// <param name="rangingMode">Ranging mode for the cal data file</param>
        /// <param name="roiMode">ROI Mode for multi zone instances</param>
        /// <param name="sensor">Sensor type used to get this data file</param>
        /// <param name="fileName">File name of the calibration data file</param>
        /// <param name="deviceId">Device ID of the sensor</param>
        /// <param name="fileTimestamp">Time file was created on</param>
        /// <param name="status">Status of the file in the system</param>
        public FileLoadInfo(RangingMode rangingMode, RoiMode roiMode, VL53L1Device sensor, string fileName, string deviceId, DateTime fileTimestamp, Utility.Status status)
        {
            // Roi is not set here and keeps its default. CalDataFile reads its left, right, top
            // and bottom for any rangingMode other than MultiZone.
            RangingMode = rangingMode;
            RoiMode = roiMode;
            Sensor = sensor;
            FileName = fileName;
            DeviceId = deviceId;
            FileTimestamp = fileTimestamp;
            Status = status;
        }

        /// <summary>
        /// Constructor default.
        /// </summary>
        public FileLoadInfo()
        {
            // Starts as Fail so an instance that was never filled in counts as invalid. The other
            // properties keep their defaults, such as a null FileName and DateTime.MinValue for
            // FileTimestamp.
            Status = Utility.Status.Fail;
        }
        #endregion [ CONSTRUCTORS ]
    }
}
