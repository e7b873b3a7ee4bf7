using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;


namespace RENVAREX.EvveTix.BridgeShared
{
    ///<summary>
    /// Return a Dictionary<IntPtr, string> consisting of only Open Windows. 
    /// In other word, only Window that is Visible and has a Title is returned.
    ///</summary>
    public static class OpenWindowGetter
    {
        /// <summary>Returns a dictionary that contains the handle and title of all the open windows.</summary>
        /// <returns>A dictionary that contains the handle and title of all the open windows.</returns>
        public static IDictionary<IntPtr, string> GetOpenWindows()
        {
            // The desktop shell window is skipped so that only application windows are listed.
            IntPtr lShellWindow = GetShellWindow();
            Dictionary<IntPtr, string> lWindows = new Dictionary<IntPtr, string>();

            EnumWindows(delegate (IntPtr hWnd, int lParam)
            {
                if (hWnd == lShellWindow) return true;
                if (!IsWindowVisible(hWnd)) return true;

                // Windows without a title are left out; the handle is the dictionary key, so
                // duplicate titles are kept.
                int length = GetWindowTextLength(hWnd);
                if (length == 0) return true;

                StringBuilder builder = new StringBuilder(length);
                // nMaxCount includes the terminating null, hence length plus one.
                GetWindowText(hWnd, builder, length + 1);

                lWindows[hWnd] = builder.ToString();
                return true;

            }, 0);

            return lWindows;
        }

        private delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);


        #region Win API

        [DllImport("USER32.DLL")]
        private static extern bool EnumWindows(EnumWindowsProc enumFunc, int lParam);

        [DllImport("USER32.DLL")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("USER32.DLL")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("USER32.DLL")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("USER32.DLL")]
        private static extern IntPtr GetShellWindow();

        /// <summary>
        /// The handle is declared as uint, so a 64-bit process sees only its low 32 bits.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern uint SendMessage(uint hWnd, uint Msg, uint wParam, uint lParam);

        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE      = 0xF060;

        /// <summary>
        /// Closes only the first window matching both class and title; FindWindow returns 0 when no
        /// window matches, and then nothing is sent.
        /// </summary>
        public static void CloseWindow(string className, string windowName)
        {
          uint hWnd = FindWindow(className, windowName);
          if (hWnd > 0)
          {
            // Sends SC_CLOSE the same way the title bar close button does, so the window can still
            // ask or refuse; SendMessage waits for its reply.
            SendMessage(hWnd, WM_SYSCOMMAND, SC_CLOSE, 0);
          }
        }
      #endregion
  }

// End of OpenWindowGetter class


}// End of EvveTix namespace
