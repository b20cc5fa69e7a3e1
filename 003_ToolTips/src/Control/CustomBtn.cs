/*
 * A Button whose OnLostFocus override skips the base call and does nothing.
 */
using System;

using System.Windows.Forms;



namespace ToolTips.Control
{
    public class CustomBtn : Button
    {
        public CustomBtn()
        {

        }

        protected override void OnLostFocus(EventArgs e)
        {
            // do nothing
        }
    }
}
