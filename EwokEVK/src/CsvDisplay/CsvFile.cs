/*
 * Reads a comma-separated file into one column store per heading. The first non-empty line
 * supplies the headings; each becomes a DataEntry under a generated key "Data0", "Data1" and so
 * on, and the trimmed heading is kept in a label map under the same key. loadFile must run before
 * any lookup: it opens the reader, reads headers then rows, and closes the reader in every case.
 * Each row's trimmed fields go to the entries by position in the dictionary's enumeration. Callers
 * find a column by generated key, or by heading through a reverse search of the labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;



namespace CsvDisplay
{
    public class CsvFile
    {
        /// <summary>
        /// One cell: SampleId is the zero-based row position within its column, and Value holds
        /// either a boxed float or the raw string.
        /// </summary>
        public struct DataSample
        {
            public int SampleId { get; set; }
            public Object Value { get; set; }
        }

        /// <summary>
        /// A column whose type is decided as values arrive: it stays numeric until a field fails to
        /// parse as a float, then IsString is set and never cleared.
        /// </summary>
        public class DataEntry
        {
            public string Title { get; set; }
            public bool IsString { get; set; }
            public List<DataSample> Values { get; set; }

            // Error capture.
            public bool DataMissMatch { get; set; }

            /// <summary>
            /// Appends one field with SampleId equal to the count before the append. A parsable
            /// field is stored as a float, anything else as text. DataMissMatch is raised for a
            /// number arriving after the column became text, or for text arriving when two or more
            /// numeric samples already exist. For example, '1','text','3' is flagged only at '3',
            /// while '1','2','three' is flagged at 'three'.
            /// </summary>
            public void Add(string valStr)
            {
                float val = 0;
                int sampleCount = this.Values.Count;

                if (float.TryParse(valStr, out val))
                {
                    if (this.IsString)
                    {
                        // Data Miss-Match.'1', 'text', '3'.
                        this.DataMissMatch = true;
                    }
                    this.Values.Add(new DataSample { SampleId = sampleCount, Value = val });
                }
                else
                {
                    // More than one earlier sample is required, so text in the first or second row
                    // of a numeric column is not flagged on its own.
                    if ((sampleCount > 1) && (!this.IsString))
                    {
                        // Data Miss-Match.   '1', 2, 'three', 4.
                        this.DataMissMatch = true;
                    } 
                    this.IsString = true;

                    this.Values.Add(new DataSample { SampleId = sampleCount, Value = valStr });
                }
            }

            public DataEntry(string title)
            {
                this.Title = title;
                this.Values = new List<DataSample>();
            }
        }

        private enum ErrorCode { SizeMissmatch=0, DataMissMatch } ;

        private StreamReader m_file;
        private string m_filename = null;
        private Dictionary<string, string> m_labels = null;
        private Dictionary<string, DataEntry> m_data = null;
        /// <summary>
        /// Numbers the generated keys; it is never reset, so a second header read keeps counting
        /// from where the first stopped.
        /// </summary>
        private int m_count = 0;

        public CsvFile(string filename)
        {
            this.m_filename = filename;
            this.m_data = new Dictionary<string, DataEntry>();
            this.m_labels = new Dictionary<string, string>();
        }

        /// <summary>
        /// Opening failures land in this catch, since readHeaders and readData catch their own
        /// exceptions; the finally block closes the reader even after a failure.
        /// </summary>
        public void loadFile()
        {
            try
            {
                this.m_file = new StreamReader(this.m_filename);
                this.readHeaders();
                this.readData();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ERROR in CsvFile::loadFile()");
            }
            finally
            {
                this.closeFile();
            }
        }

        public Dictionary<string, string> getLabels()
        {
            return this.m_labels;
        }

        /// <summary>
        /// dataId is a generated key such as "Data0", not the heading text; an unknown key throws
        /// KeyNotFoundException.
        /// </summary>
        public DataEntry getDataByKey(string dataId)
        {
            return this.m_data[dataId];
        }


        // Use data 'value' as a string rather than a float.
        public bool isDataString(string heading)
        {
            bool isString = false;

            string dataNameStr = this.m_labels.FirstOrDefault(x => x.Value == heading).Key;
            isString = this.m_data[dataNameStr].IsString;

            return isString;
        }

        /// <summary>
        /// Takes the first label whose text equals heading, so with repeated headings the leftmost
        /// column wins. A heading with no match yields a null key, and the dictionary lookup
        /// throws.
        /// </summary>
        public DataEntry getData(string heading)
        {
            string dataNameStr = this.m_labels.FirstOrDefault(x => x.Value == heading).Key;

            return this.m_data[dataNameStr];
        }

        public void addData(string key, DataEntry entry)
        {
            this.m_data.Add(key, entry);
        }

        public Dictionary<string, DataEntry> getAllData()
        {
            return this.m_data;
        }

        /// <summary>
        /// Drops whole columns, not rows: entries at enumeration position start or later are
        /// removed, so truncate(2) keeps the first two columns. m_labels is left unchanged, so
        /// removed headings still appear in getLabels. Keys are collected first because a
        /// dictionary cannot be changed while it is being enumerated.
        /// </summary>
        public void truncate(int start)
        {
            int entryId = 0;
            List<string> removeKeys = new List<string>();
            

            foreach (KeyValuePair<string,DataEntry> pair in this.m_data)
            {
                if(entryId >= start)
                {
                    removeKeys.Add(pair.Key);
                }
                entryId++;
            }

            foreach (string key in removeKeys)
            {
                this.m_data.Remove(key);
            }
        }

        /*
         * PRIVATE methods
         */

        private void readHeaders()
        {
            try
            {
                string[] headings = null;
                string readLine = null;

                while (((readLine = this.m_file.ReadLine()) != null) && (readLine.Length == 0)) ;

                // The loop above skips blank lines, so the first non-empty line becomes the
                // header. If the file ends first, readLine is null, Split throws, and the message
                // box below reports it.
                headings = readLine.Split(',');

                // Map headings into dictionary.
                foreach (string head in headings)
                {
                    string heading = head.Trim();

                    string cks = "Data" + this.m_count.ToString();

                    this.m_data[cks] = new DataEntry(heading);
                    this.m_labels[cks] = heading;

                    this.m_count++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ERROR in CsvFile::readHeaders()");
            }
        }

        private void readData()
        {
            string readLine = null;

            try
            {
                int indx = 0;
                while ((readLine = this.m_file.ReadLine()) != null)
                {
                    // Rows whose field count differs from the column count are skipped without
                    // notice, which keeps every column the same length.
                    string[] data = readLine.Split(',');

                    

                    // PARSE data
                    // Do data set sizes match?
                    if (data.Length == this.m_data.Count)
                    {
                        int pin = 0;
                        indx++;
                        // Fields are matched by position through pin, so this depends on
                        // m_data.Values enumerating in header order.
                        foreach (DataEntry entry in this.m_data.Values)
                        {
                            
                            string val = data[pin++];
                            val = val.Trim();

                            entry.Add(val);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ERROR in CsvFile::getData()");
            }
        }

        private void openFile()
        {
            this.m_file = new StreamReader(this.m_filename);
        }

        /// <summary>
        /// Closes the reader but leaves the reference set.
        /// </summary>
        private void closeFile()
        {
            if (this.m_file != null)
            {
                this.m_file.Close();
            }
        }


    }
}
