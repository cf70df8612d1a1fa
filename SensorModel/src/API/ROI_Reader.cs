/*
 * Loads a text file of regions of interest into a list of VL53L1_ROI values. The constructor opens
 * the file and calls readRoi, which walks it line by line and passes the text between each line's
 * braces to parseRoi to build one ROI. Any failure is rethrown as a plain Exception whose message
 * carries the method name and the index of the failing line, and the reader is always disposed
 * before the constructor returns.
 */
using System;
using System.Collections.Generic;
using System.IO;

using static API.VL53L1_SERIAL_COMMS_DLL;
using Utilities;

namespace API
{
    public class ROI_Reader
    {
        /// <summary>
        /// Used only during construction: it is opened, read to the end by readRoi, then disposed
        /// in the constructor's finally block.
        /// </summary>
        protected StreamReader m_roiReader;

        #region [Attributes]
        // List of Ranges
        private List<VL53L1_ROI> m_roiList = new List<VL53L1_ROI>();
        #endregion

        #region [Constructor and Destructors]
        /// <summary>
        /// class constructor
        /// will open a ROI definition file and read the list of ROIs from it
        /// </summary>
        public ROI_Reader(string filePath)
        {

            // Create List of ROIs
            m_roiList = new List<VL53L1_ROI>();

            try
            {
                // Open ROI file for reading
                m_roiReader = new StreamReader(filePath);

                // Read ROI List
                readRoi();

            }
            catch (Exception e)
            {
                // Only the message is kept. The new Exception has no inner exception, so the
                // original exception type and stack are lost.
                throw new Exception(string.Format("{0}:{1}", Utility.methodName(), e.Message));
            }
            finally
            {
                // The whole file has been read by now, so release the handle.
                if (m_roiReader != null)
                {
                    m_roiReader.Dispose();
                }
            }
        }
        #endregion

        public List<VL53L1_ROI> RoiList
        {
            get { return m_roiList; }
        }

        #region [Private Config File Readers]
        private void readRoi()
        {
            // Counts lines already parsed, so the reported number is zero-based. If the third line
            // fails, the message reads "Line2".
            int lineNo = 0;

            List<VL53L1_ROI> tempList = new List<VL53L1_ROI>();

            try
            {
                // Peek returns -1 at end of stream, so an empty file leaves RoiList empty without
                // raising an error.
                while (m_roiReader.Peek() >= 0)
                {
                    // Parse ROI File Line by line
                    string line = m_roiReader.ReadLine();

                    // Only the first '{' and first '}' on a line are used, and text outside them
                    // is ignored. A blank line fails here.
                    int index1 = line.IndexOf('{');
                    if (index1 == -1)
                    {
                        throw new Exception(string.Format("No open brace '{{'."));
                    }

                    int index2 = line.IndexOf('}');
                    if (index2 == -1)
                    {
                        throw new Exception(string.Format("No close brace '}}'."));
                    }
                    if (index2 <= index1)
                    {
                        throw new Exception(string.Format("close brace '}}' must come after open brace '{{'."));
                    }

                    // For "{1,2,3,4}", index1=0 and index2=8, so Substring(1, 7) yields "1,2,3,4".
                    string roiString = line.Substring(index1 + 1, index2 - index1 - 1);

                    VL53L1_ROI roi;
                    parseRoi(roiString, out roi);

                    tempList.Add(roi);

                    m_roiList = new List<VL53L1_ROI>(tempList);
                    lineNo++;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Line{0}:{1}:{2}", lineNo, Utility.methodName(), e.Message));
            }
        }

        private void parseRoi(string roiStr, out VL53L1_ROI roi)
        {
            try
            {
                uint[] roiArr = new uint[4];
                string[] splitCoord = roiStr.Split(',');
                uint i = 0;

                // Exactly four comma-separated fields are required, so both "1,2,3" and
                // "1,2,3,4,5" are rejected.
                if (splitCoord.Length == 4)
                {
                    foreach (string s in splitCoord)
                    {
                        // uint.TryParse rejects negative or non-numeric fields.
                        if (!uint.TryParse(s, out roiArr[i]))
                            throw new Exception(string.Format("ROI Parse Fail in :{0}.", roiStr));

                        i++;
                    }

                    roi = new VL53L1_ROI();
                    // Fields map in file order to left, bottom, right, top.
                    roi.left = roiArr[0];
                    roi.bottom = roiArr[1];
                    roi.right = roiArr[2];
                    roi.top = roiArr[3];
                }
                else
                {
                    throw new Exception(string.Format("Incorrect ROI definition:{0}.", roiStr));
                }
            }
            catch (Exception e)
            {
                // The method name and message are joined with no separator.
                throw new Exception(Utility.methodName() + e.Message);
            }
        }
        #endregion
    }

}
