/*
 * Message box result values and the button sets a box can show.
 */
using System.Windows;

namespace VR_Dallavia_Installer
{
    public enum SYMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public enum ShowType
    {
        OK,

        OKCancel,

        YesNo
    }
}
