/*
 * Splits a command-line string into separate arguments through the Win32 CommandLineToArgvW call,
 * copies each argument into a managed string and frees the native array in a finally block. It
 * also declares a delegate shape for window message handlers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;

namespace Microsoft.Shell
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        // Private native methods
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "CommandLineToArgvW")]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        // Public interface
        public static string[] CommandLineToArgvW(string cmdLine)
        {
            // Starts at zero so the finally block has a defined value to free even if the native
            // call throws.
            IntPtr argv = IntPtr.Zero;
            try
            {
                int numArgs = 0;
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }
                string[] result = new string[numArgs];

                for (int i = 0; i < numArgs; i++)
                {
                    // Entry i sits at i times the pointer size; in a 64-bit process argument 2 is
                    // read at byte offset 16.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                _LocalFree(argv);
            }
        }

        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
