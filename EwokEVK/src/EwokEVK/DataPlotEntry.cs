namespace EwokEVK
{
    /// <summary>
    /// A column of the opened log file that is plotted: the check box that selects it, the
    /// column title and its index in the check box list.
    /// </summary>
    public class DataPlotEntry
    {
        public DataPlotEntry(string checkBoxName, string dataTitle, int index)
        {
            CheckBoxName = checkBoxName;
            DataTitle = dataTitle;
            Index = index;
        }

        public string CheckBoxName { get; set; }
        public string DataTitle { get; set; }
        public int Index { get; set; }
    }
}
