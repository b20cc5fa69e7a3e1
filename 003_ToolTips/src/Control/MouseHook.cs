using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ToolTips.Control
{
    /// <summary>
    /// Reports mouse clicks anywhere on the screen, in screen coordinates. On X11 there is no
    /// global hook: the pointer's buttons are read from the root window every few milliseconds,
    /// and each press is raised on the thread that called SetHook.
    /// </summary>
    public class MouseHook
    {
        public delegate void MouseClickHandler(object sender, MouseEventArgs e);

        public event MouseClickHandler MouseClickEvent;

        private const int PollMilliseconds = 10;
        private Thread m_PollThread;
        private SynchronizationContext m_Context;

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child,
            out int rootX, out int rootY, out int winX, out int winY, out uint mask);

        public void SetHook()
        {
            if (m_PollThread != null)
                return;
            m_Context = SynchronizationContext.Current ?? new SynchronizationContext();
            m_PollThread = new Thread(Poll) { IsBackground = true, Name = "MouseHook" };
            m_PollThread.Start();
        }

        private void Poll()
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
                return;
            IntPtr rootWindow = XDefaultRootWindow(display);
            uint lastMask = 0;
            while (true)
            {
                XQueryPointer(display, rootWindow, out _, out _, out int x, out int y, out _, out _, out uint mask);
                Raise(mask & ~lastMask, x, y);
                lastMask = mask;
                Thread.Sleep(PollMilliseconds);
            }
        }

        private void Raise(uint pressed, int x, int y)
        {
            // Button1Mask, Button2Mask and Button3Mask: left, middle and right.
            MouseButtons[] buttons = { MouseButtons.Left, MouseButtons.Middle, MouseButtons.Right };
            for (int i = 0; i < buttons.Length; i++)
            {
                if ((pressed & (1u << (8 + i))) == 0)
                    continue;
                var args = new MouseEventArgs(buttons[i], 1, x, y, 0);
                m_Context.Post(_ => MouseClickEvent?.Invoke(this, args), null);
            }
        }
    }
}
