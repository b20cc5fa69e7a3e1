// Stand-in for the SYControlLibrary WPF control library: only the image button that the
// installer's region drop-down sets and reads.
using System.Windows.Controls;

namespace SYControlLibrary
{
    public class SYButton : Button
    {
        /// <summary>Whether the button sizes itself to its image.</summary>
        public bool AutoSize { get; set; }

        /// <summary>Path of the button's background image.</summary>
        public string ImageSource { get; set; }
    }
}
