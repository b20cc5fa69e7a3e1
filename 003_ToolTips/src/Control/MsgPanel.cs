using System.Drawing;
using System.Windows.Forms;

namespace ToolTips.Control
{
    /// <summary>
    /// One row of the tray window: the package message and its action button.
    /// </summary>
    public class MsgPanel : Panel
    {
        public Label MsgLabel = new Label();
        public CustomBtn Btn = new CustomBtn();

        public MsgPanel()
        {
            Size = new Size(313, 32);
            BackColor = Color.Transparent;
            MsgLabel.AutoSize = true;
            MsgLabel.ForeColor = Color.White;
            MsgLabel.Location = new Point(14, 10);
            Btn.FlatStyle = FlatStyle.Flat;
            Btn.BackgroundImageLayout = ImageLayout.Stretch;
            Controls.Add(MsgLabel);
            Controls.Add(Btn);
        }
    }
}
