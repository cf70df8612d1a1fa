using Microsoft.Win32;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// Lets the user pick a file with an open dialog and stores its full path in a string setting.
    /// </summary>
    public class FileSelectionHelper
    {
        private Setting<string> m_file;
        private string m_dir;
        private string m_filter;

        /// <param name="file">Setting that receives the chosen file's full path.</param>
        /// <param name="dir">Folder the dialog opens in.</param>
        /// <param name="filter">Dialog filter: either "Text|*.txt" pairs or a bare pattern such as
        /// "*.txt".</param>
        public FileSelectionHelper(Setting<string> file, string dir, string filter)
        {
            m_file = file;
            m_dir = dir;
            // OpenFileDialog rejects a filter without a description part.
            m_filter = filter.Contains("|") ? filter : filter + "|" + filter;
        }

        /// <summary>
        /// Shows the dialog. Returns false when the user cancels, leaving the setting unchanged.
        /// </summary>
        public bool loadFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = m_dir;
            dialog.Filter = m_filter;

            bool selected = (dialog.ShowDialog() == true);
            if (selected)
            {
                m_file.setVal(dialog.FileName);
            }
            return selected;
        }

        /// <summary>
        /// Returns the stored file path.
        /// </summary>
        public string value()
        {
            return m_file.getVal();
        }
    }
}
