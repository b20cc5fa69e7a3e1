using System;
using System.Windows.Forms;
using ToolTips.View;

namespace ToolTips
{
    static class Program
    {
        /// <summary>
        /// Started by the packaging tool with the port of its shared store.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new PackageTip(int.Parse(args[0])));
        }
    }
}
