using System.Runtime.InteropServices;
using System.Text;

namespace System.Windows.Forms
{
    /// <summary>
    /// Relabels the Yes and No buttons of the message boxes that the calling thread shows while it
    /// is registered: a thread hook sees each dialog initialise and sets the two buttons' texts.
    /// </summary>
    public static class MessageBoxManager
    {
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        /// <summary>
        /// This hook runs after the window procedure, so by WM_INITDIALOG the dialog's buttons
        /// already exist.
        /// </summary>
        private const int WH_CALLWNDPROCRET = 12;
        private const int WM_INITDIALOG = 0x0110;
        private const int IDYES = 6;
        private const int IDNO = 7;

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetDlgItemText(IntPtr hDlg, int nIDDlgItem, string lpString);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// The character after &amp; becomes the button's access key.
        /// </summary>
        public static string Yes = "&Yes";
        public static string No = "&No";

        /// <summary>
        /// The delegate is kept in a static field so the collector never frees it while native code
        /// holds its pointer.
        /// </summary>
        private static readonly HookProc hookProc = MessageBoxHookProc;
        private static IntPtr hook = IntPtr.Zero;

        public static void Register()
        {
            // A second Register keeps the first hook, and that hook serves only the thread that
            // installed it.
            if (hook == IntPtr.Zero)
            {
                hook = SetWindowsHookEx(WH_CALLWNDPROCRET, hookProc, IntPtr.Zero, GetCurrentThreadId());
            }
        }

        public static void Unregister()
        {
            if (hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
            }
        }

        private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative code must be passed on without processing.
            if (nCode >= 0)
            {
                CWPRETSTRUCT message = (CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
                // Ten chars hold "#32770" and its terminator. A longer class name is cut short and
                // does not match.
                StringBuilder className = new StringBuilder(10);
                // "#32770" is the standard dialog class, so any such dialog with Yes and No
                // buttons gets the new texts.
                if (message.message == WM_INITDIALOG && GetClassName(message.hwnd, className, className.Capacity) > 0 && className.ToString() == "#32770")
                {
                    SetDlgItemText(message.hwnd, IDYES, Yes);
                    SetDlgItemText(message.hwnd, IDNO, No);
                }
            }
            // The next hook is always called, whatever happened above.
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }
    }
}
