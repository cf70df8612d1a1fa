using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace API
{
    /// <summary>
    /// Single shared reader of the tuning parameter file, got through getTuningParamReader. It
    /// reads the copy in the user data folder and, when that is missing or fails, copies in the
    /// installed default.
    /// </summary>
    public class TuningParamReader
    {        
        //fields
        protected string m_tuningParamFilePath = "";//file including path
        protected StreamReader m_tuningParamStreamReader;

        //Keep Track Of Last Write Time
        protected DateTime m_previousFileLastWriteTime;
        protected DateTime m_latestFileLastWriteTime;
        protected DateTime m_resourcesFileLastWriteTime;

        protected string m_appDataPath = "";
        protected string m_resourcesPath = "";

        protected string m_initialFileErrMsg = "";
        protected string m_resourceFileErrMsg = "";

        //Tuning Params
        //the list of parameters in the file
        private List<TuningParameter> m_tuningParamList;

        //a switch to indidcate whether the data has been loaded 
        //or no change since last read AND data read-ok.       
        protected bool m_tuningParamsOkay = false;

        //a switch to indidcate whether the data has been loaded 
        //and data set-ok.
        protected bool m_tuningParamsSet = false;

        //further exception handling
        protected bool m_resourceFileUsed = false;
        protected bool m_initialFileFailed = false;
        protected bool m_resourceFileFailed = false;
        protected bool m_tuningParamsEmpty = false;

        //file name constant
        private const string cTuningParamFileName = "VL53L1_TuningParameters.txt";

        /// <summary>
        /// Private, so only getTuningParamReader makes an instance.
        /// </summary>
        private TuningParamReader()
        {
            m_tuningParamsOkay = false;
            m_tuningParamsSet = false;
            m_tuningParamList = new List<TuningParameter>();

            m_appDataPath = Utilities.Utility.appDataDir(SensorModel.SensorId.DeviceName + "\\TuningParameters\\");
            m_resourcesPath = Utilities.Utility.installDir() + "\\Resources\\";
            m_tuningParamFilePath = m_appDataPath + cTuningParamFileName;    
    
            //file does not exist in appdata directory Use from Resource folder            
            if (!this.FileExists)
            {

                //failed to find initial file path  
                m_initialFileFailed = true;

                // Copies the default in place before the first load. When the default is missing
                // too, only m_resourceFileFailed is set and FileExists stays false.
                tryToCopyFromResourcesDir();

            }
            //get the latest file write time
            if (File.Exists(m_resourcesPath + cTuningParamFileName))
            {

                // Saved so checkIfFileChanged can tell an untouched copy of the default apart from
                // a user edit.
                m_resourcesFileLastWriteTime = File.GetLastWriteTime(m_resourcesPath + cTuningParamFileName);

            }
        }


        /// <summary>
        /// Reads only when the file exists and checkIfFileChanged calls for a read. The loop ends
        /// on a good read (okay) or an empty file. Every failure throws, so it never spins on an
        /// error.
        /// </summary>
        public void loadFile()
        {

            checkIfFileChanged();

            if (this.FileExists && this.ReadRequired)
            {

                while (m_tuningParamsOkay == false && m_tuningParamsEmpty == false)
                {

                    try
                    {
                        //create reader
                        m_tuningParamStreamReader = new StreamReader(m_tuningParamFilePath);
                        //read parameters and exit loop if success
                        readTuningParametersFromFile();
                    
                    }
                    catch (Exception ex)
                    {

                        //didn't work
                        //first time fail
                        if (m_initialFileFailed && !m_resourceFileUsed)
                        {

                            // Swaps the default in for the bad file, keeping the bad one as .bak,
                            // then throws so the caller learns of the fall back. The next loadFile
                            // then reads the copied file.
                            tryToCopyFromResourcesDir();

                            //give resource path bad message
                            throw new Exception(ex.Message + "\nLoading default file.");

                        }
                        else
                        {//even default failed
                            //record message   
                            m_resourceFileErrMsg = ex.Message;

                            throw new Exception(ex.Message + "\nIs default file.");

                        }

                    }


                }


            }

        }

        private static TuningParamReader m_tuningParamReaderCache = null;
        private static Object m_locker = new Object();
        /// <summary>
        /// Lazy creation under a lock, so concurrent first calls build only one instance.
        /// </summary>
        public static TuningParamReader getTuningParamReader()
        {
            try
            {
                System.Threading.Monitor.Enter(m_locker);
                if (m_tuningParamReaderCache == null)
                    m_tuningParamReaderCache = new TuningParamReader();
            }
            finally
            {
                System.Threading.Monitor.Exit(m_locker);
            }
            return m_tuningParamReaderCache;
        }

        #region HelperMethods
        private void tryToCopyFromResourcesDir()
        {

            if (File.Exists(m_resourcesPath + cTuningParamFileName))
            {
                //Make a backup of initial file if One Exists
                if (File.Exists(m_tuningParamFilePath))
                {
                    // Move fails if the target exists, so any older backup is removed first.
                    if (File.Exists(m_tuningParamFilePath + ".bak"))
                        File.Delete(m_tuningParamFilePath + ".bak");

                    File.Move(m_tuningParamFilePath, m_tuningParamFilePath + ".bak");
                }
                //Call method to use it    
                File.Copy(m_resourcesPath + cTuningParamFileName, m_tuningParamFilePath);
                m_resourceFileUsed = true;

            }
            else
            {

                m_resourceFileFailed = true;

            }



        }

        /// <summary>
        /// Lines with a '#' anywhere are skipped whole. Other lines must hold "{key,value}", and
        /// text outside the braces is ignored. Parsed entries append to m_tuningParamList, so the
        /// list must be cleared by resetParams before a fresh read.
        /// </summary>
        private void readTuningParametersFromFile()
        {

            int lineNumber = 0;

            //Set Tuning Param bools 
            try
            {

                if (this.FileExists && m_tuningParamStreamReader != null)
                {
                    string readline;
                    while (m_tuningParamStreamReader.Peek() >= 0)
                    {
                        int commentIndex;

                        readline = m_tuningParamStreamReader.ReadLine();
                        //skip lines with '#' i.e. comments
                        commentIndex = readline.IndexOf("#");
                        // Skipped lines do not advance lineNumber, so the reported line counts
                        // only data lines.
                        if (commentIndex != -1)//it is comment
                            continue;


                        //find open brace                        
                        int startIndex = readline.IndexOf('{');
                        if (startIndex == -1)//if open brace does nto exist
                        {
                            // The braces are doubled to escape them in string.Format, giving a
                            // literal '{'.
                            throw new Exception(string.Format("No open brace '{{'.", lineNumber));
                        }
                        //find close brace
                        int endIndex = readline.IndexOf('}');
                        if (endIndex == -1)//if close brace does nto exist
                        {
                            throw new Exception(string.Format("No close brace '}}'.", lineNumber));
                        }
                        //if close brace index does not come after open brace
                        if (endIndex <= startIndex)
                        {
                            throw new Exception(string.Format("Close brace '}}' must come after open brace '{{'.", lineNumber));
                        }

                        #region Parse Data


                        string data = readline.Substring(startIndex + 1, (endIndex - (startIndex + 1)));

                        TuningParameter tempTuningParam;
                        //parse the param
                        parseTuningParameter(data, out tempTuningParam);
                        //add param to the list
                        m_tuningParamList.Add(tempTuningParam);

                        // Counts data lines parsed, so an error names the zero-based index of the
                        // failing data line.
                        lineNumber++;

                        #endregion Parse Data

                    }

                    //acceptance testing 
                    if (m_tuningParamList.Count > 0)
                    {
                        m_tuningParamsOkay = true;
                    }
                    else
                    {
                        m_tuningParamsEmpty = true;
                    }
                    //was failer initial
                    if (m_resourceFileUsed)
                    {
                        // A good read of the copied default clears the failure flag, so a later
                        // failure is reported as the default's.
                        m_initialFileFailed = false;
                    }

                    m_tuningParamStreamReader.Close();
                }


            }
            catch (Exception ex)
            {
                //if first try failed or default also failed
                if (!m_resourceFileUsed)
                {

                    m_initialFileFailed = true;
                    //close reader
                    m_tuningParamStreamReader.Close();

                }
                else
                {

                    m_resourceFileFailed = true;
                    //close reader
                    m_tuningParamStreamReader.Close();

                }

                // Rethrows with line index, method and file path; the reader is already closed
                // above.
                throw new Exception(string.Format("Line{0}:{1}:{2}(File:{3})",
                                                        lineNumber,
                                                        Utilities.Utility.methodName(),
                                                        ex.Message,
                                                        m_tuningParamFilePath));


            }


        }
        /// <summary>
        /// Sets ReadRequired to false only when the write time matches the last one seen. A change
        /// resets all state and the list, so reads never add onto stale entries.
        /// </summary>
        private void checkIfFileChanged()
        {
            //we must check if file has changed since last read.
            if (this.FileExists)
            {

                //get file write time
                m_latestFileLastWriteTime = File.GetLastWriteTime(m_tuningParamFilePath);

                //first test must be read
                this.ReadRequired = true;

                //file has not changed and must use resource
                if (m_latestFileLastWriteTime == m_resourcesFileLastWriteTime &&
                     m_previousFileLastWriteTime != m_latestFileLastWriteTime)
                {

                    // A file still matching the default's write time moves the stored time on and
                    // clears the read state, keeping the fall back flags; ReadRequired stays true.
                    m_previousFileLastWriteTime = m_latestFileLastWriteTime;
                    m_tuningParamList.Clear();
                    m_tuningParamsOkay = false;
                    m_tuningParamsSet = false;
                    m_tuningParamsEmpty = false;

                }
                //file is changed
                else if ((m_previousFileLastWriteTime == DateTime.MinValue) ||
                         (m_previousFileLastWriteTime != m_latestFileLastWriteTime))
                {

                    m_previousFileLastWriteTime = m_latestFileLastWriteTime;
                    //set tuning param bools
                    resetParams();

                }
                //file is same as previous no need to read
                else
                {
                    ReadRequired = false;
                }

            }



        }

        private void resetParams()
        {

            m_tuningParamList.Clear();
            m_tuningParamsOkay = false;
            m_tuningParamsSet = false;
            m_tuningParamsEmpty = false;
            m_resourceFileUsed = false;
            m_resourceFileFailed = false;
            m_initialFileFailed = false;

        }

        #endregion

        #region Properties

        public bool FileExists
        {
            get
            {
                return File.Exists(m_tuningParamFilePath);
            }
        }


        public bool TuningParamsOkay
        {
            get
            {
                return m_tuningParamsOkay;
            }
        }

        public List<TuningParameter> TuningParamList
        {
            get
            {
                return m_tuningParamList;
            }
        }

        public bool TuningParamsSet
        {
            get
            {
                return m_tuningParamsSet;
            }
            set
            {
                m_tuningParamsSet = value;
            }
        }
        /// <summary>
        /// Holds ReadRequired, set only by checkIfFileChanged.
        /// </summary>
        private bool isFileChanged;

        public bool ReadRequired
        {
            get { return isFileChanged; }
            private set { isFileChanged = value; }
        }
        #endregion

        #region Parsers

        /// <summary>
        /// Construct TuningParameter
        /// </summary>
        /// <param name="tuningParamStr"></param>
        /// <param name="tuningParameter"></param>
        private void parseTuningParameter(string tuningParamStr,out TuningParameter tuningParameter)
        {

            try
            {

                int ParamKey, Value;
                //split value tip 
                string[] data = tuningParamStr.Split(new char[] { ',' });

                //convert values legaly
                if (!int.TryParse(data[0], out ParamKey) ||
                    !int.TryParse(data[1], out Value))
                {
                    throw new Exception(string.Format("tuning Param Parse Fail in :{0}.(File:{1})",
                                                      tuningParamStr,
                                                      m_tuningParamFilePath));
                }
                //create and return param
                tuningParameter = new TuningParameter(ParamKey, Value);
            }
            catch (Exception ex)
            {

                throw new Exception(Utilities.Utility.methodName() + ex.Message);

            }

        }
        #endregion 
    }
}
