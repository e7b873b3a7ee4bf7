namespace RENVAREX.EvveTix.BridgeManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
    using RENVAREX.EvveTix.BridgeShared;
    using RENVAREX.EvveTix.BridgeShared.ActionManager;
    using RENVAREX.EvveTix.BridgeShared.AppExtension;
    using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
    using log4net;

    /// <summary>
    /// Decouple the handling on the action of the app from the App entry point.
    /// </summary>
    public class ActionManagerHelper
    {
        #region Fields

        private SystemTrayManager _systemTrayManager;

        private BrowserManager _browserManager;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ActionManagerHelper).Name);

        #endregion Fields

        #region Constructors

        public ActionManagerHelper()
        {
            var message = $"Class {MethodBase.GetCurrentMethod().ReflectedType.Name} Method {MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(message);
            message = "**********EvveTix Manager application started - ActionManagerHelper**********";
            _Logger.Info(message);
        }

        #endregion Constructors

        #region Methods

        public void InitializeApp(string[] cliArgs)
        {
            var message = $"Class {MethodBase.GetCurrentMethod().ReflectedType.Name} Method {MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(message);
            try
            {
                var sharedConfigSettings = new SharedConfigSettings();

                // Initialize Log
                LogHelper.ConfigureLogFile(sharedConfigSettings.LogFilepath, sharedConfigSettings.LogFilename);

                LogCommandLineArgs(cliArgs);

                // Log Environment and software details
                LogEnvironmentDetails();

                // Parse command line args to populate the runtime context.
                var runtimeContext = new AppExtRuntimeContext();
                runtimeContext.PopulateRuntimeArguments(cliArgs);

                // Both managers are created only on the first call; a later invocation of the same
                // helper reuses them, while the tray manager here is the one passed to the main
                // window.
                if (_systemTrayManager == null)
                {
                    _systemTrayManager = new SystemTrayManager(sharedConfigSettings);
                }

                if (_browserManager == null)
                {
                    _browserManager = new BrowserManager(sharedConfigSettings);
                }

                // Runs on every invocation, before the synchronization managers start and before
                // any window opens.
                _browserManager.CleanUpChromePopupWindows();

                // Start image (and data) synchronization.
                var actionMangerList = new List<ActionManagerBase>();
                // Either startup method returns null when construction fails, so this list can
                // hold null entries and the main window must tolerate them.
                actionMangerList.Add(StartupLocalActionManager(sharedConfigSettings, runtimeContext));
                actionMangerList.Add(StartupTokenActionManager(sharedConfigSettings, runtimeContext));

                // Open management window if it doesn't already exist.
                if (UIHelper.IsWindowOpen<MainWindow>("") == false)
                {
                    // The window is built only when none is open; a second invocation hands the
                    // action its arguments name to the open window (below).
                    var mainWindow = new MainWindow(_systemTrayManager, actionMangerList, sharedConfigSettings, runtimeContext);
                    // Closing the management window shuts the whole application down, because the
                    // app runs with explicit shutdown mode.
                    mainWindow.Closed += MainWindow_Closed;
                    mainWindow.Show();
                }
                else if (actionMangerList[0] != null)
                {
                    System.Windows.Application.Current.Windows.OfType<MainWindow>().First().ExecuteActionManager(actionMangerList[0]);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged; when it leaves no main window open, the application is
                // closed, as with explicit shutdown mode nothing else would end it.
                message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(message);
                if (UIHelper.IsWindowOpen<MainWindow>("") == false)
                {
                    this.CloseApplication();
                }
            }
        }

        /// <summary>
        /// Disposes the tray manager so its icon goes away, then calls Shutdown, which ends app.Run
        /// in Main.
        /// </summary>
        public void CloseApplication()
        {
            if (_systemTrayManager != null)
            {
                _systemTrayManager.Dispose();
            }

            if (_browserManager != null)
            {
                // The browser manager is only released here, not disposed.
                _browserManager = null;
            }

            // Close this window
            System.Windows.Application.Current.Shutdown();
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            this.CloseApplication();
        }

        /// <summary>
        /// Build the action manager for the local NVPACs and imagetrust image servers.
        /// </summary>
        /// <param name="sharedConfigSettings"></param>
        /// <param name="runtimeContext"></param>
        /// <returns></returns>
        private ActionManagerBase StartupLocalActionManager(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
        {
            var message = $"Class {MethodBase.GetCurrentMethod().ReflectedType.Name} Method {MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(message);
            try
            {
                // Local will always be the baseline, concrete Action Manager.
                ActionManagerBase actionManager = new LocalActionManager(sharedConfigSettings, runtimeContext);
                // The local manager gets its own tray manager, separate from the one held by this
                // helper.
                actionManager.SystemTrayManager = new SystemTrayManager(sharedConfigSettings);

                // Start the appropriate decorating manager based on the action type passed in through the command line arguments.
                switch (runtimeContext.CurrentActionType)
                {
                    case AppExtRuntimeContext.ActionTypes.Folder:
                        actionManager = new FolderActionManagerDecorator(actionManager, sharedConfigSettings, runtimeContext);
                        break;
                    case AppExtRuntimeContext.ActionTypes.Configuration:
                        actionManager = new ConfigurationActionManagerDecorator(actionManager, sharedConfigSettings, runtimeContext);
                        break;
                    case AppExtRuntimeContext.ActionTypes.Default:
                    default:
                        actionManager = new DefaultActionManagerDecorator(actionManager, sharedConfigSettings, runtimeContext);
                        break;
                }

                return actionManager;
            }
            catch (Exception ex)
            {
                message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(message);
            }

            // Reached only after an exception; callers receive null rather than a partly built
            // manager.
            return null;
        }

        /// <summary>
        /// Build the action manager for the cloud based Imagetrust image server.
        /// </summary>
        /// <param name="sharedConfigSettings"></param>
        /// <param name="runtimeContext"></param>
        /// <returns></returns>
        private ActionManagerBase StartupTokenActionManager(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
        {
            var message = $"Class {MethodBase.GetCurrentMethod().ReflectedType.Name} Method {MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(message);
            try
            {
                return new TokenActionManager(sharedConfigSettings, runtimeContext);
            }
            catch (Exception ex)
            {
                message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(message);
            }

            return null;
        }


        private void LogEnvironmentDetails()
        {
            _Logger.Info($"Application name: {Assembly.GetExecutingAssembly().GetName().Name}, Version: {Assembly.GetExecutingAssembly().GetName().Version}");
            _Logger.Info($"Running on {Environment.OSVersion}");
        }

        private void LogCommandLineArgs(string[] cliArgs)
        {
            _Logger.Info("Command Line arguments are:");
            // Throws on a null array; the caller's catch then logs it and skips the rest of
            // startup.
            foreach (var argument in cliArgs)
            {
                _Logger.Info($"   Command line argument is {argument}");
            }
        }
        #endregion Methods
    }
}
