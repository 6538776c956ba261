using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The user32 and kernel32 calls of the application's message loop and paths, and the device
    /// interface class ids of Android's USB driver.
    /// </summary>
    internal static class NativeMethods
    {
        public const int WM_QUIT = 0x0012;
        public const int PM_NOREMOVE = 0x0000;
        public const int MAX_PATH = 260;

        public static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        /// <summary>
        /// The ADB device interface of Android's USB driver.
        /// </summary>
        public static readonly Guid AndroidUSBClassId = new Guid("F72FE0D4-CBCB-407D-8814-9ED673D0DD6B");

        /// <summary>
        /// The WinUSB build of the same driver registers the same interface class.
        /// </summary>
        public static readonly Guid AndroidWinUSBClassId = AndroidUSBClassId;

        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public int pt_x;
            public int pt_y;
        }

        [DllImport("user32.dll")]
        public static extern bool PostThreadMessage(int id, int msg, int wparam, int lparam);

        [DllImport("user32.dll")]
        public static extern bool PeekMessage(ref MSG msg, HandleRef hwnd, int msgMin, int msgMax, int remove);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern bool GetMessageW(ref MSG msg, HandleRef hWnd, int uMsgFilterMin, int uMsgFilterMax);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern bool GetMessageA(ref MSG msg, HandleRef hWnd, int uMsgFilterMin, int uMsgFilterMax);

        [DllImport("user32.dll")]
        public static extern bool TranslateMessage(ref MSG msg);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern IntPtr DispatchMessageW(ref MSG msg);

        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern IntPtr DispatchMessageA(ref MSG msg);

        [DllImport("user32.dll")]
        public static extern bool WaitMessage();

        [DllImport("user32.dll")]
        public static extern bool IsWindowUnicode(HandleRef hWnd);

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetModuleFileName(HandleRef hModule, StringBuilder buffer, int length);

        /// <summary>
        /// The local path of a file URI, with its fragment kept, since '#' is a legal file name
        /// character.
        /// </summary>
        public static string GetLocalPath(string fileName)
        {
            Uri uri = new Uri(fileName);
            return uri.LocalPath + uri.Fragment;
        }
    }
}
