using System.Diagnostics;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;

namespace RENVAREX.EvveTix.BridgeHelper
{
    /// <summary>
    /// Started as: RENVAREX.EvveTix.BridgeHelper.exe /ActionType:Restart /ProcessName:&lt;name&gt;.
    /// Ends the named process and starts &lt;name&gt;.exe again from this folder.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            AppExtRuntimeContext runtimeContext = new AppExtRuntimeContext();
            runtimeContext.PopulateRuntimeArguments(args);
            string actionType, processName;
            if (runtimeContext.RunTimeArguments.TryGetValue("ActionType", out actionType) && actionType == "Restart"
                && runtimeContext.RunTimeArguments.TryGetValue("ProcessName", out processName))
            {
                LocalPCManager.KillApplication(processName);
                // The old instance must be gone, or the new one would hand its arguments to it and end.
                foreach (Process process in Process.GetProcessesByName(processName))
                {
                    process.WaitForExit(10000);
                }
                LocalPCManager.StartUpApplication(processName + ".exe");
            }
        }
    }
}
