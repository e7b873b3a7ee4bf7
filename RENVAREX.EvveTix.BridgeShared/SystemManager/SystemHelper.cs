/*
 * Static helpers for running commands and inspecting drives, all sharing one logger that records
 * each public entry and any error before rethrowing. One helper runs a command line through cmd
 * and returns its standard output. Another builds free drive letters by listing A: to Z: and
 * removing local drives and mapped network drives found through a WMI query. A third runs net.exe
 * with quoted arguments and turns a non-zero exit code into an exception. The last launches a
 * helper executable to restart a process.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net.Mail;

namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    public static class SystemHelper
    {
        //Define a logger
        static ILog _Logger = LogManager.GetLogger(typeof(SystemHelper).Name);


        #region Public Functions

        /// <summary>
        /// The command goes to cmd /c, so shell syntax such as pipes and redirects is interpreted.
        /// Only standard output is captured, not standard error. A null or empty command throws
        /// ArgumentNullException before any process starts.
        /// </summary>
        public static string ExecuteCommandWithResults(string command)
        {
            //Add some debug info
            string _msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                          System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(_msg);

            string _commandresults = String.Empty;


            if (String.IsNullOrEmpty(command))
            {
                //Argument is empty or null value
                throw new ArgumentNullException("command");
            }

            try
            {
                //Create a process
                var _processinfo = new ProcessStartInfo("cmd", "/c " + command);
                _processinfo.RedirectStandardOutput = true;
                _processinfo.UseShellExecute = false;
                _processinfo.CreateNoWindow = true;
                Process _process = new Process();
                _process.StartInfo = _processinfo;

                //Execute apropriate command
                _process.Start();
                // Output is read to the end before WaitForExit so the child cannot block on a full
                // output pipe while this thread waits for it to exit.
                _commandresults = _process.StandardOutput.ReadToEnd();
                _process.WaitForExit();
                _process.Dispose();
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);

                throw ex;
            }

            return _commandresults;
        }
        /// <summary>
        /// Returns the letters not used by any local or mapped drive, each in the form "E:", in
        /// alphabetical order.
        /// </summary>
        public static List<string> ListAvailableDriveLetters()
        {
            //Add some debug info
            string _msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                          System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(_msg);

            List<string> _availabledriverletters = new List<string>();

            try
            {
                //Check each letter
                for (int i = 65; i < 91; i++)
                {
                    // Codes 65 to 90 convert to 'A' to 'Z', so the list starts as "A:" through
                    // "Z:".
                    _availabledriverletters.Add(String.Format("{0}:", Convert.ToChar(i)));
                }

                //Get Drives
                foreach (DriveInfo _driveinfo in DriveInfo.GetDrives())
                {
                    // A drive name such as "C:\" becomes "C:" to match the list entries. Removing
                    // a letter that is not present leaves the list unchanged.
                    _availabledriverletters.Remove(_driveinfo.Name.Replace("\\", "") ?? "");
                }

                //Get Network Drives
                var _networkdrives = SystemHelper.SearchForNetworkDrives();
                if (_networkdrives != null)
                {
                    // Get() runs the WMI query here, and the DeviceID of each mapped disk removes
                    // that letter from the list.
                    foreach (ManagementObject _mappeddrive in _networkdrives.Get())
                    {
                        _availabledriverletters.Remove(String.Format("{0}", _mappeddrive["DeviceID"]));
                    }
                }

            }
            catch (Exception ex)
            {
                _Logger.Error(ex);

                throw ex;
            }

            return _availabledriverletters;
        }
               public static ManagementObjectSearcher SearchForNetworkDrives()
        {
            //Add some debug info
            string _msg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                          System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(_msg);

            try
            {
                // Constructing the searcher does not run the query; the caller runs it later by
                // calling Get().
                ManagementObjectSearcher _searcher = new ManagementObjectSearcher(@"root\CIMV2",
                              @"SELECT * FROM Win32_MappedLogicalDisk");

                if (_searcher != null)
                {
                    return _searcher;
                }
                return null;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);

                throw ex;
            }
        }

        /// <summary>
        /// Runs net.exe with the given arguments, without a shell, and throws with its error text
        /// when it fails.
        /// </summary>
        public static void RunNetCommand(params string[] arguments)
        {
            // An argument that is empty or contains a space is wrapped in quotes. For example,
            // {"user", "a b", ""} becomes: user "a b" "".
            var processinfo = new ProcessStartInfo("net", string.Join(" ", Array.ConvertAll(arguments, a => a.Length == 0 || a.Contains(" ") ? "\"" + a + "\"" : a)));
            processinfo.RedirectStandardError = true;
            processinfo.RedirectStandardInput = true;
            processinfo.UseShellExecute = false;
            processinfo.CreateNoWindow = true;
            using (Process process = Process.Start(processinfo))
            {
                // A closed input answers any prompt of net.exe, so it cannot wait for a console.
                process.StandardInput.Close();
                // Only standard error is redirected for reading. It is read fully before the wait,
                // and its text becomes the exception message on failure.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("net " + arguments[0] + " failed: " + error);
                }
            }
        }

        public static void MainRestart()
        {
            // Starts the helper executable from the directory of the running assembly and passes
            // it the restart action and the process name. This method does not wait for the helper
            // to finish.
            Process.Start($@"{Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "RENVAREX.EvveTix.BridgeHelper.exe")}", $@"/ActionType:Restart /ProcessName:RENVAREX.EvveTix.BridgeManager");
        }

        #endregion

    }
}
