using System.Reflection;
using System.Windows.Forms;

namespace WINDLDR
{
    /// <summary>
    /// Blocks the keyboard of the program's windows between Run and Stop (while a host starts the
    /// program in the background).
    /// </summary>
    public static class DisableKeyborad
    {
        private static readonly KeyboardFilter Filter = new KeyboardFilter();

        public static void Run()
        {
            Application.AddMessageFilter(Filter);
        }

        public static void Stop()
        {
            Application.RemoveMessageFilter(Filter);
        }

        private class KeyboardFilter : IMessageFilter
        {
            /// <summary>
            /// Drops WM_KEYDOWN to WM_UNICHAR.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                return m.Msg >= 0x0100 && m.Msg <= 0x0109;
            }
        }
    }

    /// <summary>
    /// Passes the mouse wheel of a window to the control under the pointer.
    /// </summary>
    internal class MouseWheelFilter : IMessageFilter
    {
        private const int WM_MOUSEWHEEL = 0x020A;

        private static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly Control window;

        public MouseWheelFilter(Control window)
        {
            this.window = window;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_MOUSEWHEEL)
            {
                return false;
            }
            Control target = window;
            for (Control child; (child = target.GetChildAtPoint(target.PointToClient(Control.MousePosition), GetChildAtPointSkip.Invisible)) != null;)
            {
                target = child;
            }
            if (target == window || target.Handle == m.HWnd)
            {
                return false;
            }
            WndProc.Invoke(target, new object[] { Message.Create(target.Handle, m.Msg, m.WParam, m.LParam) });
            return true;
        }
    }
}
