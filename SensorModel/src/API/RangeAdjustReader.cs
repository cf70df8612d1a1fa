/*
 * Reads a text file of float values, one brace-wrapped, comma-separated group per line, into a
 * single flat list exposed through Data. The constructor opens the file and calls read(). read()
 * walks the lines and cuts out the text between the first '{' and the first '}'. parseData()
 * splits that text on commas and appends each parsed float in file order. Each level rewraps
 * failures into a new Exception carrying only the message, prefixed with Utility.methodName() and,
 * in read(), the line count. The stream is disposed in the finally block whether reading succeeded
 * or threw.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace API
{
    public class RangeAdjustReader
    {
        //fields
        protected StreamReader m_streamReader;

        //data
        private List<float> m_rangeAdjustList = new List<float>();

        public RangeAdjustReader(string filePath)
        {
            m_rangeAdjustList = new List<float>();
            try
            {
                //create reader
                m_streamReader = new StreamReader(filePath);
                // read() has to finish inside the try, because the finally block below disposes
                // the reader as soon as the constructor body ends.
                read();
            }
            catch (Exception ex)
            {
                // Only ex.Message survives the rewrap, so callers see a plain Exception and lose
                // the original type and stack trace.
                throw new Exception(string.Format("{0}:{1}", Utilities.Utility.methodName(), ex.Message));
            }
            finally
            {
                // The whole file has been read by now, so release the handle.
                if (m_streamReader != null)
                {
                    m_streamReader.Dispose();
                }
            }
        }

        public List<float> Data
        {
            get
            {
                // Returns the reader's own list rather than a copy, so changes a caller makes to
                // it show up here.
                return this.m_rangeAdjustList;
            }
        }

        private void read()
        {

            int lineNumber = 0;

            try
            {

                string readline;
                // An empty file gives an empty list; a blank line has no '{', so it fails the
                // whole read.
                while (m_streamReader.Peek() >= 0)
                {
                    readline = m_streamReader.ReadLine();

                    //find open brace                        
                    int startIndex = readline.IndexOf('{');
                    if (startIndex == -1)//if open brace does nto exist
                        throw new Exception(string.Format("No open brace '{{'.", lineNumber));
                    //find close brace
                    int endIndex = readline.IndexOf('}');
                    if (endIndex == -1)//if close brace does nto exist
                        throw new Exception(string.Format("No close brace '}}'.", lineNumber));
                    //if close brace index does not come after open brace
                    if (endIndex <= startIndex)
                        throw new Exception(string.Format("close brace '}}' must come after open brace '{{'.", lineNumber));

                    #region Parse Data


                    // For the line "{1.5,2,3}", startIndex is 0 and endIndex is 8, so Substring(1,
                    // 7) yields "1.5,2,3"; anything outside the braces is ignored.
                    string data = readline.Substring(startIndex + 1, endIndex - (startIndex + 1));
                    parseData(data);

                    // Every line either parses or throws, so at the throw lineNumber is the
                    // zero-based index of the failing line, e.g. "Line2:" for the third line.
                    lineNumber++;
                    #endregion Parse Data
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Line{0}:{1}:{2}",
                                                        lineNumber,
                                                        Utilities.Utility.methodName(),
                                                        ex.Message));
            }
        }

        #region Parsers

        /// <summary>
        /// Construct RangeAdjustData
        /// </summary>
        /// <param name="dataStr"></param>
        private void parseData(string dataStr)
        {

            try
            {
                float val;
                //split value tip 
                string[] data = dataStr.Split(new char[] { ',' });
                //convert values legaly
                foreach (string item in data)
                {
                    // float.TryParse uses the current culture and accepts surrounding spaces; an
                    // empty item, such as the one from "{}" or "1,,2", fails here.
                    if (!float.TryParse(item, out val))
                    {
                        throw new Exception(string.Format("Range Adjustment File Parse Fail in :{0}.",
                                                          dataStr));
                    }
                    //save for return
                    m_rangeAdjustList.Add(val);
                }
            }
            catch (Exception ex)
            {

                throw new Exception(Utilities.Utility.methodName() + ex.Message);
            }

        }

        #endregion
    }
}
