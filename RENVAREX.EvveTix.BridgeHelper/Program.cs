// RENVAREX.EvveTix.BridgeHelper.exe, the helper program that SystemHelper.MainRestart
// starts, from the install folder, to restart the tray program once settings are saved:
//
//   RENVAREX.EvveTix.BridgeHelper.exe /ActionType:Restart /ProcessName:<process name>
//
// Each running process of that name is asked to close its main window and is ended when it has
// not exited after 10 seconds; its program is then started again. Exit code 0 when the program
// was restarted, 1 when the arguments are not understood or no such process runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BridgeHelper
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                int separator = arg.IndexOf(':');
                if (arg.StartsWith("/") && separator > 1)
                {
                    arguments[arg.Substring(1, separator - 1)] = arg.Substring(separator + 1).Trim('"');
                }
            }

            string actionType, processName;
            if (!arguments.TryGetValue("ActionType", out actionType) || !string.Equals(actionType, "Restart", StringComparison.OrdinalIgnoreCase)
                || !arguments.TryGetValue("ProcessName", out processName))
            {
                Console.Error.WriteLine("Usage: RENVAREX.EvveTix.BridgeHelper.exe /ActionType:Restart /ProcessName:<process name>");
                return 1;
            }

            Process[] processes = Process.GetProcessesByName(processName);
            if (processes.Length == 0)
            {
                Console.Error.WriteLine("No process named " + processName + " is running.");
                return 1;
            }

            string program = processes[0].MainModule.FileName;
            foreach (Process process in processes)
            {
                if (!process.CloseMainWindow() || !process.WaitForExit(10000))
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }

            Process.Start(program);
            return 0;
        }
    }
}
