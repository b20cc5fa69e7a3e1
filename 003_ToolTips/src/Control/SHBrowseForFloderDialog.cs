using System.Windows.Forms;

namespace ToolTips.Control
{
    /// <summary>
    /// The folder picker of the packaging tool.
    /// </summary>
    public static class SHBrowseForFloderDialog
    {
        /// <summary>
        /// Opens the picker at startPath; gives the chosen folder, or an empty string when cancelled.
        /// </summary>
        public static string ShowDialog(string title, string startPath)
        {
            using (var dialog = new FolderBrowserDialog { Description = title, SelectedPath = startPath })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : string.Empty;
            }
        }
    }
}
