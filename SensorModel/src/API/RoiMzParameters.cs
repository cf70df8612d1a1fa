/*
 * Holds the multi-ROI mode, an optional custom ROI list and the ROI count derived from the mode.
 * Every mode setter, including the RoiModePresetOnly and RoiModeMultiObj views, funnels into
 * setRoiMode, and setRoiMode alone fires the change delegate, with "RoiMode". RoiList returns the
 * custom list only in RoiCustom mode when that list is non-empty; otherwise it falls back to
 * ROI_Def's preset for the current mode. setRoiFile fills the custom list from a file through
 * ROI_Reader. A new instance starts in Roi2x2 mode with an empty custom list.
 */
using System;
using Utilities;
using static API.VL53L1_SERIAL_COMMS_DLL;
using SensorModel;
using System.Collections.Generic;

namespace API
{
    /// <summary>
    /// MultiROI Parameters
    /// </summary>
    public class RoiMzParameters
    {
        /// <summary>
        /// Optional callback; while it is null, mode changes go unreported.
        /// </summary>
        SensorModel.DelegateStringArg notifyDataChange;

        public RoiMzParameters()
        {
        }

        public void setNotifyDataChange(SensorModel.DelegateStringArg notifyChangeDelegate)
        {
            notifyDataChange = notifyChangeDelegate;
        }

        #region RoiMode

        public RoiMode RoiMode
        {
            set
            {
                setRoiMode(value);
            }
            get
            {
                return m_roiMode;
            }
        }

        /// <summary>
        /// setRoiList and setRoiFile do not call the delegate, so only mode changes are reported.
        /// </summary>
        public void setRoiMode(RoiMode roiMode)
        {
            m_roiMode = roiMode;

            if (notifyDataChange != null)
            {
                notifyDataChange("RoiMode");
            }
        }

        public RoiMode getRoiMode()
        {
            return m_roiMode;
        }

        public RoiModePresetOnly RoiModePresetOnly
        {
            set
            {
                setRoiModePresetOnly(value);
            }
            get
            {
                return getRoiModePresetOnly();
            }
        }

        public void setRoiModePresetOnly(RoiModePresetOnly roiModePresetOnly)
        {
            // The cast keeps the numeric value as it is, so this enum's members only map onto
            // RoiMode if their underlying values match.
            setRoiMode((RoiMode)roiModePresetOnly);
        }

        public RoiModePresetOnly getRoiModePresetOnly()
        {
            // A stored mode with no matching RoiModePresetOnly member still casts without error
            // and gives an unnamed enum value.
            return (RoiModePresetOnly)getRoiMode();
        }


        public RoiModeMultiObj RoiModeMultiObj
        {
            set
            {
                setRoiModeMultiObj(value);
            }
            get
            {
                return getRoiModeMultiObj();
            }
        }

        public void setRoiModeMultiObj(RoiModeMultiObj roiModeMultiObj)
        {
            setRoiMode((RoiMode)roiModeMultiObj);
        }

        public RoiModeMultiObj getRoiModeMultiObj()
        {
            return (RoiModeMultiObj)getRoiMode();
        }

        #endregion RoiMode

        #region RoiCount
        public int RoiCount
        {
            get
            {
                return getRoiCount();
            }
        }

        /// <summary>
        /// Maps each grid mode to its cell count, e.g. Roi3x3 gives 9 and Roi10x10 gives 100; any
        /// mode not listed, such as off, gives 0.
        /// </summary>
        public int getRoiCount()
        {
            int valueToReturn = 0;

            if (m_roiMode == RoiMode.Roi2x2)
            {
                valueToReturn = 4;
            }
            else if (m_roiMode == RoiMode.Roi3x3)
            {
                valueToReturn = 9;
            }
            else if (m_roiMode == RoiMode.Roi4x4)
            {
                valueToReturn = 16;
            }
            else if (m_roiMode == RoiMode.Roi10x10)
            {
                valueToReturn = 100;
            }
            else if (m_roiMode == RoiMode.RoiCustom)
            {
                // An empty custom list still counts as 4 ROIs.
                valueToReturn = 4;
                if (m_roiList.Count > 0)
                {
                    valueToReturn = m_roiList.Count;
                }
            }
            else
            { // Do nothing - ROI mode is off
                // Do nothing - ROI test routine is then disabled
            }

            return valueToReturn;
        }

        #endregion RoiCount

        #region RoiList

        public List<VL53L1_ROI> RoiList
        {
            get
            {
                // Resolves against the current mode, so switching mode changes which list is
                // returned.
                return getRoiList(m_roiMode);
            }
        }
        /// <summary>
        /// Returns the stored custom list whatever the mode, which may be empty.
        /// </summary>
        public List<VL53L1_ROI> getRoiList()
        {
            return m_roiList;
        }
        public List<VL53L1_ROI> getRoiList(RoiMode roiMode)
        {
            if (roiMode == RoiMode.RoiCustom && m_roiList.Count != 0)
            { //Custom ROI List supplied by user
                return m_roiList;
            }
            else
            { // Use ROI list preset in code
                return ROI_Def.getRoiList(roiMode);
            }
        }

        public void setRoiList(List<VL53L1_ROI> data)
        {
            // Stores the caller's list reference, so later edits by the caller are seen here.
            m_roiList = data;
        }

        #endregion RoiList

        #region RoiPath
        public string getRoiFile()
        {
            return m_roiFile;
        }
        public void setRoiFile(string data)
        {
            try
            {
                // The path is stored before the file is read, so if ROI_Reader throws, m_roiFile
                // holds the new path while m_roiList keeps its old contents.
                m_roiFile = data;

                ROI_Reader roiReader = new ROI_Reader(m_roiFile);
                // Builds a new List from the reader's entries, so the stored list is not the
                // reader's own list object.
                m_roiList = new List<VL53L1_ROI>(roiReader.RoiList);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("{0}:{1}", Utility.methodName(), e.Message));
            }
        }
        #endregion RoiPath

        private string m_roiFile = "";

        private RoiMode m_roiMode = RoiMode.Roi2x2;
        private List<VL53L1_ROI> m_roiList = new List<VL53L1_ROI>();

    }
}
