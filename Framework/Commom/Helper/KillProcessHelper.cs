using System;
using System.Runtime.InteropServices;

namespace Commom.Helper
{
    /// <summary>
    /// Clears the icons that ended processes leave in the Windows notification area: a mouse move
    /// over each icon makes the taskbar drop the dead ones. Nothing to do off Windows.
    /// </summary>
    public static class KillProcessHelper
    {
        private const uint WM_MOUSEMOVE = 0x0200;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr window, out RECT rect);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr window, uint message, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The icons shown on the taskbar.
        /// </summary>
        public static void RefreshTrayIcon()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            var tray = FindWindowEx(FindWindow("Shell_TrayWnd", null), IntPtr.Zero, "TrayNotifyWnd", null);
            var pager = FindWindowEx(tray, IntPtr.Zero, "SysPager", null);
            MoveOver(FindWindowEx(pager, IntPtr.Zero, "ToolbarWindow32", null));
        }

        /// <summary>
        /// The icons of the overflow area (hidden icons).
        /// </summary>
        public static void RefreshNotifyIcon()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            MoveOver(FindWindowEx(FindWindow("NotifyIconOverflowWindow", null), IntPtr.Zero, "ToolbarWindow32", null));
        }

        private static void MoveOver(IntPtr toolbar)
        {
            if (toolbar == IntPtr.Zero || !GetClientRect(toolbar, out var rect))
            {
                return;
            }
            for (var x = 0; x < rect.Right; x += 5)
            {
                for (var y = 0; y < rect.Bottom; y += 5)
                {
                    SendMessage(toolbar, WM_MOUSEMOVE, IntPtr.Zero, (IntPtr)((y << 16) | (x & 0xFFFF)));
                }
            }
        }
    }
}
