/*
 * Builds a summary CSV with one row per input file and one column per selected heading. Each
 * numeric column is reduced to its mean and each text column to its first value. collateMean
 * stamps a new results file name, writes the header row, then loads each file through CsvFile and
 * writes its row. The name stays readable through ResultsFileName until clear resets it. A
 * failure, including a column that mixes numbers and text, surfaces as an Error carrying
 * CsvProcessorErrorCode.AccessError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Utilities;



namespace CsvDisplay
{
    public class CsvProcessor
    {
        
       
        private string m_resultsFileName = Utilities.Utility.cNullStr;
        public string ResultsFileName
        {
            get { return m_resultsFileName; }
            // Assignments are ignored; the name changes only through collateMean and clear.
            set { }
        }
        public void clear()
        {
            m_resultsFileName = Utilities.Utility.cNullStr;
        }
        public void collateMean(string path, List<string> files, 
                        List<string> selectedDataItems)
        {
            // The name is set before anything is written, so it changes even if the run later
            // fails.
            m_resultsFileName = "ProcessedResults_" + System.DateTime.Now.ToString("dd_MMM_yyyy_HHmm_ss_fff")+".csv";
            StreamWriter resultsFile;
			string resultsFilename = path + "\\" + m_resultsFileName;
            // Write headers.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Opened in append mode with AutoFlush, so rows already written stay on disk if a
                // later file fails.
                resultsFile = new StreamWriter(resultsFilename, true);
                resultsFile.AutoFlush = true;

                
                foreach (string heading in selectedDataItems)
                {
                    string colHeader = heading;
                    resultsFile.Write(colHeader);

                    // The comma is left out by comparing text, not position, so any heading equal
                    // to the last one gets no comma after it.
                    if (colHeader != selectedDataItems[selectedDataItems.Count - 1])
                    {
                        resultsFile.Write(",");
                    }
                }
                resultsFile.Write("\n");


                // Write data means.
                foreach (string filename in files)
                {
                    CsvFile file = new CsvFile(filename);
                    file.loadFile();

                    foreach (string heading in selectedDataItems)
                    {
                        string colHeader = heading;
                        CsvFile.DataEntry data = file.getData(colHeader);

                        if (data.DataMissMatch)
                        {
                            // Caught by the catch below and rethrown with the method name prefixed
                            // to the message.
                            throw new Error<CsvProcessorErrorCode>(CsvProcessorErrorCode.AccessError, 
                                "'" + data.Title + "', in file\n'"+
                                Path.GetFileName(filename) + "'.\ncontains both numeric and string data");
                        }
                        else
                        {
                            if (data.IsString)
                            {
                                // Write the first sample, nobody should write more than one at a time.
                                resultsFile.Write(data.Values[0].Value);
                            }
                            else
                            {
                                // An empty numeric column writes nothing, but the comma below
                                // still goes out, which leaves an empty cell.
                                if (data.Values.Count > 0)
                                {
                                    List<float> dataList = new List<float>();

                                    foreach (CsvFile.DataSample s in data.Values)
                                    {
                                        // When IsString is false, every stored Value is a boxed
                                        // float, so this unboxing cast holds.
                                        dataList.Add((float)s.Value);
                                    }

                                    // Get the mean.
                                    float dataMean = dataList.Average(s => s);
                                    // Two decimals: values 1, 2 and 4 average 2.3333 and are
                                    // written as 2.33.
                                    resultsFile.Write(dataMean.ToString("0.00"));
                                }
                            }

                            if (colHeader != selectedDataItems[selectedDataItems.Count - 1])
                            {
                                resultsFile.Write(",");
                            }
                        }
                    }

                    resultsFile.Write("\n");
                } // foreach datafile

                resultsFile.Close();
            }
            catch (Exception er)
            {
                throw new Error<CsvProcessorErrorCode>(CsvProcessorErrorCode.AccessError, "CsvProcessor::collateMean()\n" + er.Message);
            }
        } // CsvProcessor::collateMean() 
    } // Class CsvProcessor
}
