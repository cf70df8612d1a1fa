/*
 * Plots columns of a loaded CSV file as line graphs, with one checkbox per column in a stack
 * panel. Each checkbox click goes through CheckBoxClick, which looks up the column by the checkbox
 * name and adds or removes a line on the primary plotter, matching lines by the data title stored
 * as their description. In dual-axis mode the second selected column is drawn alone on the
 * secondary plotter with its own Y range, and columns move between the two plotters as boxes are
 * unchecked. Selections are kept in the order they were checked, and entries 0 and 1 decide which
 * series moves. A CsvFile must be set through Csv or openCsvFile, and colors built by adding
 * checkboxes, before any click is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using Utilities;
using CsvDisplay;


namespace EwokEVK
{
	public class DataLogDisplay
	{
		private bool				    m_selected;         // A data file has been opened
        /// <summary>
        /// Counts checked non-string columns, raised and lowered only in CheckBoxClick;
        /// DisplayCount reports the selection list instead, so the two can differ if AddSelection
        /// or RemoveSelection are called directly.
        /// </summary>
        private int                     m_displayCount;     // # of graphs being displayed
        private bool                    m_dualAxis;         // dual axis enabled (know there will be only two)
        private string                  m_plot2DataName;    // dual axis right axis text box name
        private string                  m_plot2DataTitle;   // same
        /// <summary>
        /// One color per checkbox in stack order, rebuilt by getColors whenever the stack changes;
        /// addToPrimaryGraph indexes it by stack position, so it must be at least as long as the
        /// stack.
        /// </summary>
        Color[]                         m_colors = null;
        /// <summary>
        /// Set when the displayed count falls to one and handed out once through the read-and-reset
        /// ClearDualAxis getter.
        /// </summary>
        private bool                    m_clearDualAxis = false; // indicates to clear the DualPrimary checkbox
        private CsvFile                 m_csvFile = null;

		private ChartPlotter            m_plotter = null;
		private InjectedPlotter         m_secondPlotter = null;
		private StackPanel              m_checkBoxStack = null;

        // A simple List to maintain the items & type of selection of the current on-screen data values
        List<KeyValuePair<string, DataPlotEntry>> m_selections = new List<KeyValuePair<string, DataPlotEntry>>();

        /// <summary>
        /// Static, so every instance draws from one shared sequence; used only to shuffle color
        /// order in getColors.
        /// </summary>
        private static Random _random = new Random();

        // CTOR
        public DataLogDisplay(ChartPlotter plotter, InjectedPlotter secondPlotter,
            StackPanel checkBoxStack)
        {
            // No CsvFile or palette is created here, so m_csvFile and m_colors stay null until
            // openCsvFile, addCheckBoxes or the Csv setter supply them.
            m_selected = false;
            m_dualAxis = false;
            m_displayCount = 0;
            m_plotter = plotter;
            m_secondPlotter = secondPlotter;
            m_checkBoxStack = checkBoxStack;
         }

        /// <summary>
        /// Only swaps the references; line graphs already on the old plotters, the selection list
        /// and the counters are left as they are.
        /// </summary>
        public void setPlotters(ChartPlotter plotter, InjectedPlotter secondPlotter)
        {
            m_plotter = plotter;
            m_secondPlotter = secondPlotter;
        }


        //
        // ******************************** PROPERTIES ********************************
        //
        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public string Plot2DataName
        {
            get { return m_plot2DataName; }
            set { m_plot2DataName = value; }
        }

        public string Plot2DataTitle
        {
            get { return m_plot2DataTitle; }
            set { m_plot2DataTitle = value; }
        }


        public CsvFile Csv
        {
            get { return m_csvFile; }
            set { m_csvFile = value; }
        }

        public ChartPlotter Plotter
        {
            get { return m_plotter; }
            set { m_plotter = value; }
        }

        public InjectedPlotter SecondPlotter
        {
            get { return m_secondPlotter; }
            set { m_secondPlotter = value; }
        }

        public StackPanel CheckBoxStack
        {
            get { return m_checkBoxStack; }
            set { m_checkBoxStack = value; }
        }

        public int DisplayCount
        {
            // The setter is empty, so assigning this property has no effect.
            get { return m_selections.Count; }
            set { }
        }

        public bool DualAxisEnabled
        {
            // True as soon as two or more selections exist, whether or not dual-axis mode has been
            // switched on.
            get { return m_selections.Count > 1; }
            set { }
        }

        public bool DualAxisSet
        {
            get { return m_dualAxis; }
            set { }
        }

        public bool ClearDualAxis
        {
            get
            {
                // Reading resets the flag, so it returns true once after the count drops to one
                // and false on every later read until the next drop.
                bool flag = m_clearDualAxis;
                m_clearDualAxis = false;
                return flag;
            }
            set { }
        }

        //
        // ********************************* OPERATIONS ********************************
        //
        // clear - clears all display and selections
        public void clear()
        {
            // The checkboxes themselves are removed, but the CsvFile and the color palette are
            // kept until the next open or append.
            m_selections.Clear();
            m_checkBoxStack.Children.Clear();

            clearSecondaryGraph();
            clearPrimaryGraph();
            m_displayCount = 0;
            m_dualAxis = false;
        }

        // DualAxis -
        public void DualAxis()
        {
            // Moves the second-checked selection to the secondary plotter; if that entry is a
            // string column nothing moves but the dual-axis flag still stays set.
            if (m_selections.Count > 1)
            {
                m_dualAxis = true;

                // move the 2nd selection from the primary graph to secondarly graph
                CsvFile.DataEntry data = m_csvFile.getDataByKey(m_selections[1].Value.CheckBoxName);
                if (!data.IsString)
                {
                    removeFromPrimaryGraph(data.Title);
                    addToSecondaryGraph(data);
                }
            }
        }

        // SingleAxis - toggles the dual axis properties
        public void SingleAxis()
        {
            // Relies on m_plot2DataName saved when the second box was checked; there is no catch
            // here, so First throws InvalidOperationException if that name is no longer selected.
            m_dualAxis = false;

            // get the 2nd selected data
            CsvFile.DataEntry data = m_csvFile.getDataByKey(m_plot2DataName);
            if (!data.IsString)
            {
                 removeFromSecondaryGraph(m_plot2DataTitle);
                 // Passing the stored stack index gives the series back the same palette color it
                 // had before it moved.
                 addToPrimaryGraph(data, m_selections.First(item => item.Key.Equals(m_plot2DataName)).Value.Index);
             }

       }

        // CheckBoxClick - data display is selected/deselected for viewing
        public void CheckBoxClick(ref CheckBox checkBox)
        {
            // Any failure, including a missing CsvFile or an unknown checkbox name, ends in the
            // error dialog rather than propagating.
            try
            {
                string toDisplay = checkBox.Name;
                CsvFile.DataEntry data = m_csvFile.getDataByKey(toDisplay);
                if (!data.IsString)
                {
                    // The stack position picks the palette color and is stored in the selection so
                    // the color can be reused after moves.
                    int index = m_checkBoxStack.Children.IndexOf(checkBox);
                    if (checkBox.IsChecked.Value)
                    {
                        bool flag = false;
                        m_displayCount++;
                        // Only the check that brings the count to exactly two records the
                        // dual-axis candidate: checking A, B, C saves B, and C goes to the primary
                        // plotter.
                        if (m_displayCount == 2)
                        {
                            // Save info for potential dual axis
                            m_plot2DataName = toDisplay;
                            m_plot2DataTitle = data.Title;

                            // if dual axis mode, add to secondary graph
                            if (m_dualAxis)
                            {
                                addToSecondaryGraph(data);
                                flag = true;
                            }
                        }
                        // add to primary graph
                        if (!flag)
                        {
                            addToPrimaryGraph(data, index);
                        }
                        AddSelection(checkBox.Name, data.Title, index);
                    }
                    else
                    {
                        // remove from selection list & if dual axis, remove from both graphs
                        // when only one graph show dual axis will be removed
                        RemoveSelection(checkBox.Name);
                        // Example in dual-axis mode with A and C primary and B secondary (count
                        // 3): unchecking B removes it from the secondary plotter and, since the
                        // count is above two, moves selection 0 (A) to the secondary plotter.
                        if (m_dualAxis && (m_displayCount >= 2))
                        {
                            // if the data to be removed (and hidden) is inthe secondary graph
                            if (data.Title == m_plot2DataTitle)
                            {
                                removeFromSecondaryGraph(data.Title);

                                // move the primary graph to the secondary location
                                if (m_displayCount > 2)
                                {
                                    movePrimaryToSecondary();
                                }
                            }
                            else // data to be hidden is in the primary graph
                            {
                                // moveSecondaryToPrimary decides itself, from the dual-axis flag
                                // and the count before it is decremented, whether the secondary
                                // series comes back.
                                removeFromPrimaryGraph(data.Title);

                                // move the secondary to the primary location
                                moveSecondaryToPrimary();
                            }
                        }
                        else
                        {
                            removeFromPrimaryGraph(data.Title);
                        }
                        
                        // adjust display counter
                        m_displayCount--;
                        // Dropping to a single series asks the UI to clear its dual-axis checkbox;
                        // m_dualAxis itself is not reset here.
                        if (m_displayCount == 1)
                        {
                            m_clearDualAxis = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MsgBox msgBox = new MsgBox(SensorModel.SensorId.DeviceName + " Failure", "Ok",
                    e.Message + "\nPlease re-connect the device and restart this application.", "Cancel");
                msgBox.ShowDialog();
            }
        }

        // addToPrimaryGraph -
        private void addToPrimaryGraph(CsvFile.DataEntry data, int index)
        {
            // The add happens in the catch: Single throws when no line graph on the primary
            // plotter has this title, which is the not-yet-added case.
            if (!data.IsString)
            {
                try
                {
                    // see if already added
                    LineGraph lineGraph = m_plotter.Children.OfType<LineGraph>().Where(x => x.Description.ToString() == data.Title).Single();
                }
                catch (Exception ee)
                {
                    // if not, add it
                    // add plot2d to plotter
                    Color color = m_colors[index];
                    // The title becomes the line description, which every lookup in this class
                    // compares against; 2 is the line thickness.
                    m_plotter.AddLineGraph(CreateDataSource(data.Values), color, 2, data.Title);
                }
            }
        }

        // 
        private void removeFromPrimaryGraph(string title)
        {
            // Single throws when the title is not found and the catch swallows it, so removing an
            // absent series does nothing.
            try
            {
                // determine if graph has been added
                LineGraph lineGraph = m_plotter.Children.OfType<LineGraph>().Where(x => x.Description.ToString() == title).Single();

                m_plotter.Children.Remove(lineGraph);
            }
            catch (Exception ee)
            {
            }
        }

        //
        private void addToSecondaryGraph(CsvFile.DataEntry data)
        {
            // The existence check searches the primary plotter, so callers such as DualAxis remove
            // the series from the primary plotter first and the secondary add then proceeds in the
            // catch.
            if (!data.IsString)
            {
                try
                {
                    // see if already added
                    LineGraph lineGraph = m_plotter.Children.OfType<LineGraph>().Where(x => x.Description.ToString() == data.Title).Single();
                }
                catch (Exception ee)
                {
                    // new data entry - determine min & max for scaling
                    float min = float.MaxValue;
                    // A single pass over the samples finds the smallest and largest values for the
                    // Y restriction.
                    float max = float.MinValue;
                    foreach (CsvFile.DataSample dataItem in data.Values)
                    {
                        float val = (float)dataItem.Value;
                        if (val < min)
                            min = val;
                        if (val > max)
                            max = val;
                    }

                    // equalize when all values are the same (div by zero normally)
                    if (min == max)
                    {
                        // For a flat positive series of 10 the range becomes 9.5 to 10.5, keeping
                        // the span non-zero; a flat series at 0 stays 0 to 0.
                        min *= 0.95f;  // offset from zero
                        max *= 1.05f;
                    }
                    ViewportAxesRestriction restriction = new ViewportAxesRestriction();
                    // Padding goes on top only: values from 0 to 100 give a delta of 5 and a Y
                    // range of 0 to 105.
                    float delta = (max - min) * 0.05f; // 5% above data...
                    restriction.YRange = new DisplayRange(min, max + delta);
                    // Restrictions accumulate with each add; removeFromSecondaryGraph clears all
                    // of them at once.
                    m_secondPlotter.Viewport.Restrictions.Add(restriction);

                    // if not, add it
                    // add plot2d to plotter2
                    m_secondPlotter.AddLineGraph(CreateDataSource(data.Values), GuiUtilities.GuiUtility.cStBlack , 2, data.Title);
                    // Records which title sits on the secondary plotter so CheckBoxClick can tell
                    // which plotter an unchecked series is on.
                    m_plot2DataTitle = data.Title;
               }
            }
        }

        //
        private void removeFromSecondaryGraph(string title)
        {
            // Restrictions are cleared before the lookup, so they go even when the title is not
            // found.
            try
            {
                // clear any values restrictions
                m_secondPlotter.Viewport.Restrictions.Clear();

                // determine if graph has been added
                LineGraph lineGraph = m_secondPlotter.Children.OfType<LineGraph>().Where(x => x.Description.ToString() == title).Single();

                m_secondPlotter.Children.Remove(lineGraph);
            }
            catch (Exception ee)
            {
            }
        }

        // moveSecondaryToPrimary -
        private void moveSecondaryToPrimary()
        {
            try
            {
                // Acts only when dual axis is on and exactly two series were displayed before the
                // caller decremented the count.
                if (m_dualAxis && (m_displayCount == 2))
                {
                    DataPlotEntry d = m_selections[1].Value;
                    CsvFile.DataEntry entry = m_csvFile.getDataByKey(d.CheckBoxName);
                    removeFromSecondaryGraph(entry.Title);
                    addToPrimaryGraph(entry, d.Index);
                }
            }
            catch (Exception e)
            {
            }
        }

        // movePrimaryToSecondary
        private void movePrimaryToSecondary()
        {
            try
            {
                // Takes the earliest remaining selection as the series to move onto the secondary
                // plotter.
                DataPlotEntry d = m_selections[0].Value;
                CsvFile.DataEntry entry = m_csvFile.getDataByKey(d.CheckBoxName);
                removeFromPrimaryGraph(entry.Title);
                addToSecondaryGraph(entry);
             }
            catch (Exception e)
            {
            }
        }

        // 
        private void clearPrimaryGraph()
        {
            try
            {
                // OfType is lazy over the live children collection, so the graphs are copied to a
                // list first; removing while enumerating that collection would break the
                // enumeration.
                var graphs = m_plotter.Children.OfType<LineGraph>();

                List<LineGraph> list = new List<LineGraph>();
                foreach (var lineGraph in graphs)
                {
                    list.Add(lineGraph);
                }
                foreach (var item in list)
                {
                    m_plotter.Children.Remove(item);
                }
            }
            catch (Exception e)
            {
            }
        }

        //
        private void clearSecondaryGraph()
        {
            try
            {
                // Same copy-then-remove pattern; viewport restrictions on the secondary plotter
                // are left in place.
                var graphs2 = m_secondPlotter.Children.OfType<LineGraph>();

                List<LineGraph> list = new List<LineGraph>();
                foreach (var lineGraph in graphs2)
                {
                    list.Add(lineGraph);
                }
                foreach (var item in list)
                {
                    m_secondPlotter.Children.Remove(item);
                 }
            }
            catch (Exception e)
            {
            }
        }

        // AddSelection - fills a map with selection info for dual axis support
        public void AddSelection(string checkBoxName, string dataTitle, int stackItemIndex)
        {
            try
            {
                // Duplicate names are not checked, and RemoveSelection removes only the first
                // match.
                m_selections.Add(new KeyValuePair<string, DataPlotEntry>(checkBoxName,
                    new DataPlotEntry(checkBoxName, dataTitle, stackItemIndex)));
            }
            catch (Exception ex)
            {
            }
        }

        // RemoveSelection -
        public void RemoveSelection(string checkBoxName)
        {
            try
            {
                // First throws when the name is absent; the catch makes that a no-op.
                m_selections.Remove(m_selections.First(item => item.Key.Equals(checkBoxName)));
            }
            catch (Exception ex)
            {
            }
        }

        // openCsvFile - opens the csv file comma seperated values
        public void openCsvFile(string filename, RoutedEventHandler clickHandler)
        {
            try
            {
                // Clearing first drops graphs and selections belonging to the previous file.
                clear();

                // The new CsvFile is assigned before loading, so if loadFile throws the exception
                // is swallowed and m_csvFile is left as the unloaded object.
                m_csvFile = new CsvFile(filename);
                m_csvFile.loadFile();
                Dictionary<string, string> labels = m_csvFile.getLabels();
                m_checkBoxStack.Children.Clear();
                addCheckBoxes(labels, clickHandler);
             }
            catch (Exception e)
            {
            }
        }

        // addCheckBoxes -
        public void addCheckBoxes(Dictionary<string, string> labels, RoutedEventHandler clickHandler)
        {
            try
            {
                foreach (KeyValuePair<string, string> label in labels)
                {
                    // Leading spaces are trimmed for display only; the label key becomes the
                    // checkbox Name, which CheckBoxClick later passes to getDataByKey.
                    string cName = label.Value.TrimStart(' ');
                    CheckBox cb = new CheckBox()
                    {
                        Name = label.Key,
                        Content = cName,
                        Margin = new Thickness(2, 2, 2, 2),
                        Padding = new Thickness(2, 2, 2, 2),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center
                    };
                    cb.UseLayoutRounding = false;

                    cb.Click += clickHandler;
                    m_checkBoxStack.Children.Add(cb);

                    // The palette is rebuilt on every pass, so after the loop it has exactly one
                    // color per checkbox.
                    getColors(m_checkBoxStack.Children.Count);
                }
            }
            catch (Exception e)
            {
            }
        }

        // appendDisplay - Adds new data selects to the display - possibly from another csv file
        public void appendDisplay(CsvFile csvFile, RoutedEventHandler clickHandler)
        {
            try
            {
                // get entries from the csv file parsed
                Dictionary<string, string> labels = csvFile.getLabels();

                // add checkbox items and csv data with unique keys
                foreach (KeyValuePair<string, string> label in labels)
                {
                    // copy the csv entries
                    int index = m_checkBoxStack.Children.Count;
                    string cName = label.Value.TrimStart(' ');
                    string name = "Data" + index.ToString();

                    // the checkboxes in the stack are a visual representation - each needs a unique name
                    CheckBox cb = new CheckBox()
                    {
                        Name = name,
                        Content = cName,
                        Margin = new Thickness(2, 2, 2, 2),
                        Padding = new Thickness(2, 2, 2, 2),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center
                    };
                    cb.UseLayoutRounding = false;

                    cb.Click += clickHandler;
                    m_checkBoxStack.Children.Add(cb);

                    // add the data to our central repository
                    m_csvFile.addData(name, csvFile.getDataByKey(label.Key));
                }

                // get new colors for each display (ordered random colors) based an CheckBox added
                getColors(m_checkBoxStack.Children.Count);
            }
            catch (Exception e)
            {
            }
        }

        // truncateCheckBoxes - removes checkboxes 
        public void truncateCheckBoxes(int start)
        {
            try
            {
                // clear display of any checked boxes removed from display
                int count = m_checkBoxStack.Children.Count;
                // Unchecking first and then raising Click runs the normal click handler with the
                // box unchecked, so graphs, selections and counters are updated before the boxes
                // are removed.
                for( int index=start; index<count; index++ )
                {
                    CheckBox checkBox = (CheckBox)m_checkBoxStack.Children[index];
                    if (checkBox.IsChecked.Value)
                    {
                        checkBox.IsChecked = false;
                        checkBox.RaiseEvent(
								new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }

                // remove from stack
                m_checkBoxStack.Children.RemoveRange(start, count - start);

                // remove from central repository
                m_csvFile.truncate(start);

                 // get new colors for each remaining display (ordered random colors) based an CheckBox added
                getColors(m_checkBoxStack.Children.Count);
            }
            catch (Exception e)
            {
            }
        }

        // getColors - generate new colors for graph display
        private void getColors(int size)
        {
            try
            {
                // Each color is paired with a random key and the pairs are sorted by key, which
                // shuffles the color order.
                List<KeyValuePair<int, Color>> list = new List<KeyValuePair<int, Color>>();
                Color[] colors = ColorHelper.CreateRandomColors(size);
                foreach (Color c in colors)
                {
                    list.Add(new KeyValuePair<int, Color>(_random.Next(), c));
                }
                var sorted = list.OrderBy(item => item.Key);
                // A size of zero leaves an empty array, and any later color lookup then throws.
                m_colors = new Color[size];
                int index = 0;
                foreach (var pair in sorted)
                {
                    m_colors[index] = pair.Value;
                    index++;
                }

            }
            catch (Exception e)
            {
            }
        }
        // CreateDataSource - Creates a new data source from data
        private static EnumerableDataSource<CsvFile.DataSample> CreateDataSource(List<CsvFile.DataSample> data)
        {
            EnumerableDataSource<CsvFile.DataSample> dataSource = new EnumerableDataSource<CsvFile.DataSample>(data);
            // X is the sample id and Y the sample value cast to float, matching the float range
            // computed for the secondary plotter.
            dataSource.SetXMapping(data2 => data2.SampleId);
            dataSource.SetYMapping(data2 => (float)data2.Value);
            
            return dataSource;
        }
    }
}
