using log4net;
using RENVAREX.EvveTix.BridgeShared;


namespace RENVAREX.EvveTix.BridgeManager.Installation
{
    /// <summary>
    /// The work behind the installer steps, run from the installed app folder.
    /// </summary>
    public class AppInstallHelper
    {
        private const string _mainAppName = "RENVAREX.EvveTix.BridgeManager";
        private static ILog _Logger = LogManager.GetLogger(typeof(AppInstallHelper).Name);

        public AppInstallHelper(string logConfigFilename)
        {
            _Logger.Info(string.Format("Installation logging is configured by {0}.", logConfigFilename));
        }

        /// <summary>
        /// Lets administrators update the installed app folder, and every user write its log folder.
        /// </summary>
        public void InstallApp()
        {
            LocalPCManager.SetPermissionsOnInstallationDirectory();
            _Logger.Info("Permissions set on the installation directory.");
        }

        /// <summary>
        /// Ends the running manager, so that its files can be removed.
        /// </summary>
        public void UninstallApp()
        {
            _Logger.Info(string.Format("Ending {0} if it is running.", _mainAppName));
            LocalPCManager.KillApplication(_mainAppName);
        }

        /// <summary>
        /// Starts the installed manager from the installed app folder.
        /// </summary>
        public void LaunchMainApplication()
        {
            _Logger.Info(string.Format("Starting {0}.", _mainAppName));
            LocalPCManager.StartUpApplication(_mainAppName + ".exe");
        }
    }
}
