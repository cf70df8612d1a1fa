/*
 * Finds removable drives and copies a firmware .bin file onto a board that shows up as a
 * mass-storage drive, either one detected by its volume label or one the user picked by name.
 * checkDrives refreshes the cached drive list, re-runs auto-detection and re-validates the manual
 * selection. The flash methods copy the binary from the install folder's Resources directory to
 * the chosen drive's root and then wait two seconds. A successful auto-detection clears the
 * manual-selection flag, so an auto-detected board takes priority. Copy and lookup failures are
 * caught inside the methods, so callers see only the flags and strings they expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Utilities;
using System.Threading;

using SensorModel;

namespace SensorModel
{
    // comparer for the removable drives
    public class RemovableDriveComparer : IEqualityComparer<RemovableDrive>
    {
        /// <summary>
        /// Two drives are equal when both the drive name and the volume label match. This equality
        /// lets SequenceEqual spot a relabelled or swapped drive.
        /// </summary>
        public bool Equals(RemovableDrive drive1, RemovableDrive drive2)
        {
            bool ret = false;
            if (drive1.Drive == drive2.Drive &
                drive1.Label == drive2.Label)
                ret = true;

            return ret;
        }

        public int GetHashCode(RemovableDrive drive)
        {
            // Hashing the concatenation is consistent with Equals, because equal pairs always give
            // equal strings; for example "E:\" plus "NODE_F401" hashes "E:\NODE_F401".
            string test = drive.Drive + drive.Label;
            return test.GetHashCode();
        }
    }

    public class NucleoFwDownloader
    {
        public NucleoFwDownloader()
        {
            m_removableDriveList = new List<RemovableDrive>();
            m_removableDriveAuto = new RemovableDrive();
            m_removableDriveManual = new RemovableDrive();
        }

        /// <summary>
        /// An empty binStr selects the default binary name. A non-empty driveStr restricts
        /// auto-detection to labels that contain it. The drive list is refreshed first, and the
        /// copy happens only if detection succeeds.
        /// </summary>
        public void flashAutonomousFw(string binStr="", string driveStr = "")
        {
            try
            {
                string appFolder = Utility.installDir();
                if (binStr == "")
                {
                    binStr = "VL53L1Cut11_PSNRun_F401.bin";
                }

                string srcFile = appFolder + "\\Resources\\" + binStr;
                checkDrives(driveStr);
                if (m_nucleoAutoDetected)
                {
                    string destFile = System.IO.Path.Combine(m_removableDriveAuto.Drive, binStr);
                    // The copy overwrites any same-named file on the target drive; the two-second
                    // sleep follows each copy.
                    File.Copy(srcFile, destFile, true);
                    Thread.Sleep(2000);
                }
            }
            catch (Exception )
            {}

        }


        /// <summary>
        /// Unlike flashAutonomousFw, this does not refresh drives; it relies on the flags and
        /// drives left by the last checkDrives or performAutoDetect. Auto-detection wins over a
        /// manual selection, and a manual drive with an empty name is skipped.
        /// </summary>
        public void flashFw(UInt32 baudRate)
        {
            try
            {
                string appFolder = Utility.installDir();
                // LGTM disable: ALL_PATHS_CONST_CONDITION 
                string binStr = "VL53L1Cut11_PSNRun_F401.bin";
                if( m_nucleoType == NucleoType.L053)
                    binStr = "VL53L1Cut11_PSNRun_F401.bin";
                else
                    binStr = "VL53L1Cut11_PSNRun_F401.bin";
                // LGTM enable: ALL_PATHS_CONST_CONDITION

                string srcFile = appFolder + "\\Resources\\" + binStr;

                if (m_nucleoAutoDetected)
                {
                    string destFile = System.IO.Path.Combine(m_removableDriveAuto.Drive, binStr);
                    File.Copy(srcFile, destFile, true);
                    Thread.Sleep(2000);
                }

                else if (m_nucleoManualSelected)
                {
                    if (m_removableDriveManual.Drive != "")
                    {
                        string destFile = System.IO.Path.Combine(m_removableDriveManual.Drive, binStr);
                        File.Copy(srcFile, destFile, true);
                        Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception)
            {}

        }


        /// <summary>
        /// The setters on these properties are empty, so assigning to them has no effect.
        /// </summary>
        public bool NewList  { get { return m_newList; } set{} } 

        public bool NucleoManualSelected    { get { return m_nucleoManualSelected; } set { } }
        public bool NucleoAutoDetected { get { return m_nucleoAutoDetected; } set { } } 

        /// <summary>
        /// When detection fails this reads "NOT DETECTED", because the drive part is set to empty
        /// in performAutoDetect.
        /// </summary>
        public string NucleoAutoPath  { get { return m_removableDriveAuto.Drive + m_removableDriveAuto.Label; } set { } }
        /// <summary>
        /// Uses the same Drive+Label format as removableDevices entries, so the GUI can pass an
        /// entry back unchanged. An empty string clears the selection.
        /// </summary>
        public string NucleoManualVolLabel
        {
            get 
            {
                return  m_removableDriveManual.Drive + m_removableDriveManual.Label; 
            }
            set
            {
                try
                {
                    // The flag is set before the lookup because checkManualSelection searches only
                    // while it is true. A name that matches no listed drive makes the lookup reset
                    // the flag to false.
                    m_nucleoManualSelected = (value != ""); // Must be a non-"No physical drive" selection
                    checkManualSelection(value);
                }
                catch (Exception)
                {
                    m_nucleoManualSelected = false;
                }
            }
        }


        // update the drives list and the various drive status flags
        public void checkDrives(string driveStr = "")
        {
            // m_newList is cleared on every call, so it reports only whether this refresh changed
            // the list.
            m_newList = false;
            List<RemovableDrive> updatedDriveList = new List<RemovableDrive>();
            readRemovableDevices(ref updatedDriveList); // Update the list 

            // The comparison is order-sensitive and uses Drive and Label, so a reordered list also
            // counts as new.
            if (m_removableDriveList == null || ! m_removableDriveList.SequenceEqual( updatedDriveList, new RemovableDriveComparer()) )
            {
                m_newList = true;
                m_removableDriveList = updatedDriveList;
            }
            // If auto-detection succeeds it clears m_nucleoManualSelected, so the following
            // checkManualSelection does nothing and the auto drive takes over.
            performAutoDetect(m_removableDriveList, driveStr); // New list or not, re-find an autodetected Nucleo
            checkManualSelection(NucleoManualVolLabel);

        }
        // update the flag to show that an autoflash-mode nz is detected and other appropriate variables
        bool performAutoDetect(List<RemovableDrive> removableDriveList, string driveStr = null)
        {
            // With no match, First() throws and the catch sets the auto drive to the "NOT
            // DETECTED" placeholder, leaving this flag false.
            m_nucleoAutoDetected = false;

            try
            {
                // A null or empty driveStr matches the first drive, in list order, whose label
                // contains any of the known board substrings.
                if (string.IsNullOrEmpty(driveStr))
                {
                    // Passing empty string for label gives selection of a single found
                    m_removableDriveAuto = (from d in removableDriveList
                                            where d.Label.Contains("NUCLEO") ||
                                                  d.Label.Contains("NODE_F401") || 
                                                  d.Label.Contains("NODE_L053") ||
                                                  d.Label.Contains("EWOKBAR") ||
                                                  d.Label.Contains("VL53L1_BAR") ||
                                                  d.Label.Contains("NODE_L476RG")
                                            select d).First();
                }
                else m_removableDriveAuto = (from d in removableDriveList
                                             where d.Label.Contains(driveStr)
                                             select d).First();

                // The board type defaults to F401 and becomes L053 only when the label contains
                // NODE_L053.
                m_nucleoType = NucleoType.F401;
                if( m_removableDriveAuto.Label.Contains("NODE_L053"))
                {
                    m_nucleoType = NucleoType.L053;
                }

                m_nucleoAutoDetected = true;
                m_nucleoManualSelected = false;
            }
            catch( Exception)
            {
                m_removableDriveAuto.Drive = "";
                m_removableDriveAuto.Label = "NOT DETECTED";
            }
            return m_nucleoAutoDetected;
        }

        // perform the download process
        // Called by button only - if automatically detected nz exists then use that, otherwise
        // if a drive is manually selected then use that.
        public bool performAutoFlash(UInt32 baudRate = cBaudRateDflt)
        {
            List<RemovableDrive> removableDriveList = new List<RemovableDrive>();
            readRemovableDevices(ref removableDriveList); // Update the list 
            performAutoDetect(removableDriveList); // New list or not, re-find an autodetected Nucleo

            if( m_nucleoAutoDetected || m_nucleoManualSelected )
            {
                flashFw(baudRate);
            }

            return m_nucleoAutoDetected || m_nucleoManualSelected;
        }


        /// <summary>
        /// The lookup runs only while a manual selection is flagged, and needs an exact Drive+Label
        /// match. A miss resets the manual drive to a new empty instance and clears the flag.
        /// </summary>
        void checkManualSelection(string drivePlusLabel)
        {
            try
            {
                if( m_nucleoManualSelected ) m_removableDriveManual = (from s in m_removableDriveList
                                                                       where s.Drive + s.Label == drivePlusLabel
                                                                       select s).First();
            }
            catch (Exception)
            {
                m_removableDriveManual = new RemovableDrive();
                m_nucleoManualSelected = false;
            }
        }

        // Called by GUI to list the removable drives it can flash to
        public string[] removableDevices()
        {
            // Reading this list clears m_newList, so the flag means "changed since the GUI last
            // fetched".
            string[] removableDrives = (from s in m_removableDriveList select s.Drive + s.Label).ToArray();
            m_newList = false;
            return removableDrives;
        }

        /// <summary>
        /// Only removable drives are listed. A drive that is not ready gets an empty label, because
        /// reading VolumeLabel on such a drive throws. On an exception the caller's list is left as
        /// it was passed in.
        /// </summary>
        void readRemovableDevices(ref List<RemovableDrive> removableDriveList)
        {
            string exceptionMsg = "";
            try
            {
                removableDriveList = (from d in DriveInfo.GetDrives()
                                      where d.DriveType == DriveType.Removable
                                      select new RemovableDrive { Drive = d.Name, Label = d.IsReady ? d.VolumeLabel : "" }).ToList();
            }
            catch (Exception e)
            {
                exceptionMsg = e.Message;
            }
        }

        private const uint cBaudRateDflt = 115200;
        private const uint cFastBaudRate = 460800;

        /// <summary>
        /// Setting this overrides the detected board type until the next successful auto-detection.
        /// </summary>
        public NucleoType NucleoTypeId { get => m_nucleoType; set => m_nucleoType = value; }

        // List of removable drive letters
        private List<RemovableDrive> m_removableDriveList;

        /// <summary>
        /// The auto and manual drives are tracked separately; NucleoAutoPath and
        /// NucleoManualVolLabel each expose one of them.
        /// </summary>
        private RemovableDrive m_removableDriveAuto;
        private RemovableDrive m_removableDriveManual;
        private bool m_nucleoManualSelected = false;
        private bool m_nucleoAutoDetected = false;
        private bool m_newList = false;
        private NucleoType m_nucleoType = NucleoType.F401;


    }
}
