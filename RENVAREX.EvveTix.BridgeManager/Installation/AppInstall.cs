/*
 * Runs as an installer that setup picks up through the RunInstaller attribute. The constructor
 * first points log4net at InstallLog4NetConfig.xml in the assembly's own folder, then passes that
 * same path to the AppInstallHelper it keeps for every later step. Install runs the base step and
 * then the helper's InstallApp. The Committed event launches the main application. Rollback and
 * OnAfterUninstall both end in the helper's UninstallApp, logging errors without rethrowing them.
 */
using log4net;
using log4net.Config;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;


namespace RENVAREX.EvveTix.BridgeManager.Installation
{
    [RunInstaller(true)]
    public class AppInstall : Installer
    {
        private AppInstallHelper _aih;
        private string _logConfigFilename = string.Empty;
        private static ILog _Logger = LogManager.GetLogger(typeof(AppInstall).Name);

        public AppInstall() 
        {
            // Launching is tied to Committed rather than Install, so the main application starts
            // only after the whole install transaction has committed.
            Committed += AppInstall_Committed;

            _logConfigFilename = Path.Combine(GetExecutingAssemblyRootDirectory(), @"InstallLog4NetConfig.xml");

            // Configuration must come before the first log call and before the helper is built, or
            // their messages miss the install log.
            XmlConfigurator.Configure(new FileInfo(_logConfigFilename));

            _Logger.Info("AppInstallHelper will be created.");

            _aih = new AppInstallHelper(_logConfigFilename);
     

        }

        #region overrides
        private void AppInstall_Committed(object sender, InstallEventArgs e)
        {
            _Logger.Info("Installation committed, now attempting to launch the main application.");
            _aih.LaunchMainApplication();
        }

        public override void Install(IDictionary stateSaver)
        {
            try
            {
                _Logger.Info("*******Install started*******");
                // Exceptions are logged and rethrown, so a failing step triggers Rollback and
                // setup reports the failure.
                base.Install(stateSaver);
                _aih.InstallApp();
                _Logger.Info("*****End of Install*******");

            }
            catch (Exception ex)
            {
                _Logger.Error(string.Format("Exception thrown, source: {0} message {1}.", ex.Source, ex.Message));
                throw;
            }
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            _Logger.Info("OnAfterUninstall called.");
            try
            {
                
                base.OnAfterUninstall(savedState);
                // Errors here are logged but not rethrown, so uninstall carries on even if cleanup
                // fails.
                _aih.UninstallApp();
            }
            catch(Exception ex)
            {
                _Logger.Error(string.Format("Exception thrown, source: {0} message {1}.", ex.Source, ex.Message));
            }
        }

        public override void Rollback(IDictionary savedState)
        {
            _Logger.Info("Rollback called.");
            try
            {
 
                base.Rollback(savedState);
                // The same uninstall routine undoes whatever InstallApp managed before the
                // failure. Errors are swallowed, as in OnAfterUninstall.
                _aih.UninstallApp();
            }
            catch (Exception ex)
            {
                _Logger.Error(string.Format("Exception thrown, source: {0} message {1}.", ex.Source, ex.Message));
            }

        }
        #endregion




        #region private methods
        private string GetExecutingAssembly()
        {
            return new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
        }

        private string GetExecutingAssemblyRootDirectory()
        {
            FileInfo fi = new FileInfo(GetExecutingAssembly());

            return fi.DirectoryName;
        }
        #endregion


    }
}
