/*
 * Runs the main window of a tray application that starts a list of action managers and reports
 * their progress in an on-screen activity log, in tray balloons and in the log. The constructor
 * binds the window to the shared settings, shows any invalid settings, and queues initialization.
 * Initialization runs on a thread-pool thread and then posts back to the UI thread, which queues
 * execution on another pool thread. When the settings are saved,
 * SharedConfigSettingsChangedHandler builds a fresh settings object, cleans up every manager,
 * passes the new object to the tray and to each manager, and starts them again. Status events from
 * the managers go through UpdateOnscreenStatus, which can be called from any thread. The menu
 * commands confirm exit or restart, open the settings window, the logs, the about box or the user
 * guide, and start helper programs from the install folder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using System.IO;

using log4net;

using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ActionManager;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.SystemManager;

namespace RENVAREX.EvveTix.BridgeManager
{
    // Interaction logic for MainWindow.xaml
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Logger named by the class's short name. It is static, so every instance shares it, and
        /// it is written from both the UI thread and pool threads.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(MainWindow).Name);
        /// <summary>
        /// The tray manager is passed in but disposed here on exit or restart. After a reload it is
        /// handed the new settings object.
        /// </summary>
        private SystemTrayManager _systemTrayManager;

        /// <summary>
        /// The same list instance is reused across reloads. Each reload cleans up these objects,
        /// gives them the new settings and initializes them again; it does not build new managers.
        /// </summary>
        private List<ActionManagerBase> _actionManagerList;
        private AppExtRuntimeContext _runtimeContext;
        /// <summary>
        /// Replaced by a new instance each time SettingsChanged fires. The window's DataContext and
        /// the tray and managers are then pointed at the replacement.
        /// </summary>
        private SharedConfigSettings _sharedConfigSettings;

        /// <summary>
        /// File names only. DriveMapping_Executed and NetworkSharing_Executed join them to the
        /// installation folder before starting them.
        /// </summary>
        private const string _driveMapEXE = "RENVAREX.EvveTix.DriveMapping.exe";
        private const string _networkSharingEXE = "RENVAREX.EvveTix.NetworkSharing.exe";

        /// <summary>
        /// Holds only the most recently opened settings window; each click on the menu item
        /// overwrites it.
        /// </summary>
        private SettingsWindow _settingWindow;

        /// <summary>
        /// Runs the startup steps in order on the UI thread. Any exception ends up in the outer
        /// catch, which logs it and shows it in the activity log. The remaining steps are skipped,
        /// so the window can appear without the action managers having been started.
        /// </summary>
        public MainWindow(SystemTrayManager sysTrayManager, List<ActionManagerBase> actionManagerList, SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));

            try
            {
                // Loads the log4net setup from the application configuration. The call above has
                // already logged before this runs.
                log4net.Config.XmlConfigurator.Configure();
                // Must come before the first UpdateOnscreenStatus call, because that writes into
                // rtbActivityLogText, which the XAML creates.
                this.InitializeComponent();

                this._systemTrayManager = sysTrayManager;
                this._actionManagerList = actionManagerList;
                this._sharedConfigSettings = sharedConfigSettings;
                // A save in the settings window raises this event and leads to the full reload in
                // SharedConfigSettingsChangedHandler.
                this._sharedConfigSettings.SettingsChanged += new EventHandler(SharedConfigSettingsChangedHandler);

                this._runtimeContext = runtimeContext;

                // XAML bindings resolve against this settings object. The reload handler sets
                // DataContext again to the replacement.
                this.DataContext = sharedConfigSettings;

                string laStatusMessage = "The RevIntegrator for Imaging is running.";
                _Logger.Info(laStatusMessage);
                this.UpdateOnscreenStatus(MessageTypes.Success, laStatusMessage);
                this._systemTrayManager.ShowBalloonTip(MessageTypes.Process, laStatusMessage, true);

                // display any local device interface setting errors
                this.CheckPrerequisites();

                // Needed on fresh installation to set the grants on the install and log folders. A user
                // who may not change the grants finds them set by the installation.
                try
                {
                    // Only exceptions whose inner exception is UnauthorizedAccessException are
                    // downgraded to a warning, and startup continues. Any other exception reaches
                    // the outer catch, so InitializeActionManagers is skipped.
                    LocalPCManager.SetPermissionsOnInstallationDirectory();
                }
                catch (Exception ex) when (ex.InnerException is UnauthorizedAccessException)
                {
                    _Logger.Warn(ex.Message);
                }

                // Returns at once. Wiring, Initialize and then Execute of the managers all happen
                // later on pool threads.
                this.InitializeActionManagers();
            }
            catch (Exception ex)
            {
                // For the constructor this gives, for example, "MainWindow..ctor exception:
                // source-message", because the reflected method name of a constructor is ".ctor".
                string laErrorMessage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(laErrorMessage);
                this.UpdateOnscreenStatus(MessageTypes.Error, laErrorMessage);
            }
        }

        /// <summary>
        /// Writes nothing when the settings, or their user service settings manager, are null, or
        /// when every setting is valid. Otherwise it writes red lines: a header and one line per
        /// invalid setting. If the invalid list comes back null or empty while AllSettingsAreValid
        /// is false, it writes two lines suggesting how to create settings.
        /// </summary>
        public void CheckPrerequisites()
        {
            string laMethodName = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(laMethodName);

            string laMessage = string.Empty;

            // check if there are settings and that they are correct
            if (this._sharedConfigSettings != null && (this._sharedConfigSettings.UserServiceSettingsManager != null) && (!this._sharedConfigSettings.UserServiceSettingsManager.AllSettingsAreValid))
            {
                List<UserServiceSetting> invalidSettings = this._sharedConfigSettings.UserServiceSettingsManager.RetrieveInvalidSettings();
                if (invalidSettings != null && invalidSettings.Count > 0)
                {
                    // if there are invalid settings list them
                    laMessage = "Use Edit menu, Settings option to fix these Device Interface errors:";
                    UpdateOnscreenStatus(MessageTypes.Error, laMessage);
                    // Example: two invalid settings produce three red lines, the header first and
                    // then one line per setting with its name and validation message.
                    foreach (UserServiceSetting uss in invalidSettings)
                    {
                        laMessage = string.Format("  Setting named {0}, error: {1}", uss.Name, uss.ValidationMessage);
                        UpdateOnscreenStatus(MessageTypes.Error, laMessage);
                    }
                }
                else
                {
                    // there are no device interface settings, suggest a fix
                    laMessage = "There are currently no Device Interface settings configured.";
                    UpdateOnscreenStatus(MessageTypes.Error, laMessage);
                    laMessage = "Solution: Use Edit menu, Settings option to create Device Interface settings.";
                    UpdateOnscreenStatus(MessageTypes.Error, laMessage);
                }
            }
        }

        #region "Setting changed in an open settings window"

        /// <summary>
        /// This is raised when the settings window saves. The handler stays hooked to the old
        /// settings object, which a still-open settings window edits and may save again, and
        /// hooks the fresh instance so that later changes are also seen.
        /// </summary>
        private void SharedConfigSettingsChangedHandler(object sender, System.EventArgs e)
        {
            // The steps run in a fixed order: build the new settings, validate them, rebind the
            // window, hook the event, clean up the managers, hand the settings to the tray and
            // managers, reinitialize, and reconfigure the log file. If a step throws, the later
            // steps are skipped; for example, the managers can be left cleaned up and not
            // restarted.
            try
            {
                this._sharedConfigSettings = null;
                // A new SharedConfigSettings instance is constructed and handed to the action
                // managers. The _actionManagerList passed to the constructor is the one reused
                // below.
                this._sharedConfigSettings = new SharedConfigSettings();

                // Validates the new instance, so errors shown after a save reflect the saved
                // values.
                this.CheckPrerequisites();

                this.DataContext = this._sharedConfigSettings;
                this._sharedConfigSettings.SettingsChanged += new EventHandler(SharedConfigSettingsChangedHandler);

                // Cleanup runs while each manager still holds the settings it was started with. It
                // also unhooks their status events, so the reinitialization below does not
                // subscribe them a second time.
                this.CleanupActionManagers();
                this._systemTrayManager.SharedConfigSettings = this._sharedConfigSettings;
                foreach (ActionManagerBase lActionManager in this._actionManagerList)
                {
                    lActionManager.SharedConfigSettings = this._sharedConfigSettings;
                }
                // Only queues work and returns. The log-file setup and the "reloaded" line below
                // can therefore appear before any manager reports again.
                this.InitializeActionManagers();

                // confgure log file after settings are configured
                    LogHelper.ConfigureLogFile(this._sharedConfigSettings.LogFilepath, this._sharedConfigSettings.LogFilename);

                string lcStatusMessage = "The configuration settings were changed and reloaded.";
                LogHelper.Logger.Debug(lcStatusMessage);
                this.UpdateOnscreenStatus(MessageTypes.Success, lcStatusMessage);
            }
			catch (Exception ex)
			{
                string laMessage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                LogHelper.Logger.Error(laMessage);
                this.UpdateOnscreenStatus(MessageTypes.Error, laMessage);
			}
		}

		/// <summary>
		/// Used by the reload, exit and restart paths. The handler is removed with a new delegate
		/// object, which C# matches by target and method, so it removes the subscription added
		/// during initialization. If one manager's Cleanup throws, the later managers are not
		/// cleaned up, and the caller's catch reports the error.
		/// </summary>
		private void CleanupActionManagers()
        {
			string lcMethodName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
			_Logger.Info(lcMethodName);

			foreach (ActionManagerBase lActionManager in this._actionManagerList)
			{
				lcMethodName = string.Format("Cleaning up Action Manager {0}", lActionManager.GetType().Name);
				_Logger.Info(lcMethodName);

				// call the Cleanup method
				lActionManager.Cleanup();
                // Unhooking after Cleanup lets status events raised during Cleanup still reach the
                // window.
                lActionManager.StatusChangedEvent -= new StatusChangedDelegate(ActionManagerStatusChangedHandler);
            }
        }
           #endregion
        #region "StatusChanged implementation"

        /// <summary>
        /// Can be raised on a manager's own thread; UpdateOnscreenStatus moves the drawing onto the
        /// UI thread. Colours follow the message type: Process green, Success blue, Error red.
        /// Complete, Ready, Listening with an error, and InError also raise a tray balloon.
        /// </summary>
        private void ActionManagerStatusChangedHandler(ActionManagerBase sender, ActionManagerStatusEventArgs e)
        {
            string lcMethodName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(lcMethodName);

            lcMethodName = string.Format("Status: {0} with message: {1}", e.CurrentStatus, e.Message);
            _Logger.Info(lcMethodName);

            switch (e.CurrentStatus)
            {
                case ActionManagerStatusEventArgs.Status.Begin:
                    UpdateOnscreenStatus(MessageTypes.Process, e.Message);
                    break;
                case ActionManagerStatusEventArgs.Status.Complete:
					UpdateOnscreenStatus(MessageTypes.Process, e.Message);
                    this._systemTrayManager.ShowBalloonTip(MessageTypes.Success, e.Message, false);
                    break;
                case ActionManagerStatusEventArgs.Status.Reconfigured:
                    UpdateOnscreenStatus(MessageTypes.Success, e.Message);
                    break;
                case ActionManagerStatusEventArgs.Status.Ready:
					UpdateOnscreenStatus(MessageTypes.Process, e.Message);
					this._systemTrayManager.ShowBalloonTip(MessageTypes.Process, e.Message, false);
                    break;
                case ActionManagerStatusEventArgs.Status.Disabled:
                    // A disabled manager is unhooked, so its later events are not shown until a
                    // reload initializes it again and resubscribes it.
                    sender.StatusChangedEvent -= new StatusChangedDelegate(ActionManagerStatusChangedHandler);
					UpdateOnscreenStatus(MessageTypes.Process, e.Message);
                    break;
                case ActionManagerStatusEventArgs.Status.Running:
                    UpdateOnscreenStatus(MessageTypes.Success, e.Message);
                    break;
                case ActionManagerStatusEventArgs.Status.Listening:
                    // The check is case-sensitive. "Listener EXCEPTION: x" is shown in red with a
                    // balloon, while "listener exception" is shown in blue only.
                    if (e.Message.Contains("EXCEPTION"))
                    {
                        UpdateOnscreenStatus(MessageTypes.Error, e.Message);
                        this._systemTrayManager.ShowBalloonTip(MessageTypes.Error, e.Message, true);
                    }
					else
					{
						UpdateOnscreenStatus(MessageTypes.Success, e.Message);
                    }
                    break;
                case ActionManagerStatusEventArgs.Status.InError:
                    UpdateOnscreenStatus(MessageTypes.Error, e.Message);
                    this._systemTrayManager.ShowBalloonTip(MessageTypes.Error, e.Message, true);
                    break;
                // Any status not listed above is shown as a blue Success line.
                default:
                    UpdateOnscreenStatus(MessageTypes.Success, e.Message);
                    break;
            }
        }
        #endregion

        #region "Command and controlled commands when executed  (Exit, Restart) and another way (Click)"

        /// <summary>
        /// Nothing happens unless the answer is Yes. If CleanupActionManagers throws, the tray is
        /// not disposed and Shutdown is never reached; the error is shown in the window instead.
        /// </summary>
        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you want to shutdown?", "Confirm shutdown", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result.Equals(MessageBoxResult.Yes))
                {
                    _Logger.Info("**********EvveTix Manager application ended**********");
                    string lcMessage = "Application is closing down now.";

                    UpdateOnscreenStatus(MessageTypes.Success, lcMessage);
                    this.CleanupActionManagers();
                    if (_systemTrayManager != null)
                    {
                        _systemTrayManager.Dispose();
                    }
                    // Ends the WPF application after the managers and the tray have been released.
                    Application.Current.Shutdown();
                }
            }
			catch (Exception ex)
			{
                string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMesssage);
                this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
			}
        }

        /// <summary>
        /// Same sequence as exit, except that SystemHelper.MainRestart replaces
        /// Application.Current.Shutdown. A failure in cleanup likewise stops the restart.
        /// </summary>
        private void RestartCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you want to restart?", "Confirm retart", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result.Equals(MessageBoxResult.Yes))
                {
                    _Logger.Info("**********EvveTix Manager application restarting**********");
                    string lcMessage = "Application is restarting now.";

                    UpdateOnscreenStatus(MessageTypes.Success, lcMessage);
                    this.CleanupActionManagers();
                    if (_systemTrayManager != null)
                    {
                        _systemTrayManager.Dispose();
                    }

                    SystemHelper.MainRestart();
                }
            }
            catch (Exception ex)
            {
                string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMesssage);
                this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
            }
        }

        /// <summary>
        /// Acts on the activity log box only.
        /// </summary>
        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			this.rtbActivityLogText.SelectAll();
        }

		private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.rtbActivityLogText.Copy();
		}

		/// <summary>
		/// Each click builds a new settings window over the current settings instance. Saving there
		/// raises SettingsChanged on that instance, which triggers the reload in this window.
		/// </summary>
		private void miEditSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _settingWindow = new SettingsWindow(this._sharedConfigSettings, this._runtimeContext);
                this.UpdateOnscreenStatus(MessageTypes.Success, "Use the configuration settings screen to maintain settings.");
                _settingWindow.Show();
            }
            catch (Exception ex)
            {
                string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMesssage);
                this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
            }
        }
		#endregion

		/// <summary>
		/// Safe to call from any thread. Dispatcher.Invoke runs the body on the UI thread and
		/// blocks the caller until it finishes, so messages from one thread appear in the order
		/// they were sent. Each message is also logged: Information at Debug, Error at Error, and
		/// the others at Info.
		/// </summary>
		private void UpdateOnscreenStatus(MessageTypes messageType, string Message)
		{
			string lcMethodName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
			_Logger.Info(lcMethodName);

			try
			{
				// Invoke is synchronous, so an exception thrown inside the lambda comes back to
				// the catch below on the calling thread.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				{
					// Create the text.
					Paragraph lParagraph = new Paragraph(new Run(Message));

					// Change the color of the line based on the error type received.
					switch (messageType)
					{
						case MessageTypes.Information:
							lParagraph.Foreground = System.Windows.Media.Brushes.Black;
							_Logger.Debug(Message);
							break;
						case MessageTypes.Error:
							lParagraph.Foreground = System.Windows.Media.Brushes.Red;
							_Logger.Error(Message);
							break;
						case MessageTypes.Success:
							lParagraph.Foreground = System.Windows.Media.Brushes.Blue;
							_Logger.Info(Message);
							break;
						case MessageTypes.Process:
							lParagraph.Foreground = System.Windows.Media.Brushes.Green;
							_Logger.Info(Message);
							break;
						default:
							lParagraph.Foreground = System.Windows.Media.Brushes.Black;
							_Logger.Info(Message);
							break;
					}

					// Update the GUI with message.
					this.rtbActivityLogText.Document.Blocks.Add(lParagraph);
					// Keeps the newest line in view after each append.
					this.rtbActivityLogText.ScrollToEnd();
				}));
			}
            catch (Exception ex)
            {
                string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMesssage);
                // The catch path shows the failure once as an error; an error that can't be shown
                // is only logged, so a dispatcher that has shut down can't make it recurse.
                if (messageType != MessageTypes.Error)
                {
                    this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
                }
            }
        }

        /// <summary>
        /// The view-logs command is always enabled.
        /// </summary>
        private void ViewLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens "Logs", a relative name resolved against the process's current directory. A
        /// failure is only logged and not shown in the window.
        /// </summary>
        private void ViewLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Start the log directory in explorer.
                System.Diagnostics.Process.Start("Logs");
            }
            catch (Exception ex)
            {
                string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMesssage);
            }
        }

		/// <summary>
		/// The About command is always enabled.
		/// </summary>
		private void AboutApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void AboutApp_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            try
            {
				// Shows the executing assembly's simple name and its four-part version, joined as
				// "Name-Version:x.x.x.x".
				MessageBox.Show(string.Format("{0}-Version:{1}", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version)
					, "About this Application", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception ex)
			{
				string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
				_Logger.Error(lcMesssage);
			}
		}

        /// <summary>
        /// The user guide command is always enabled.
        /// </summary>
        private void UserGuide_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void UserGuide_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string lcPath = ConfigSettingsHelper.GetInstalledAppPath();
                // Joins the install path, documentation folder and guide file name. Example:
                // "C:\App", "Docs" and "Guide.pdf" give "C:\App\Docs\Guide.pdf". If a later part
                // is rooted, Path.Combine drops the parts before it.
                string lcFullpath = Path.Combine(lcPath, this._sharedConfigSettings.DocumentationPath, this._sharedConfigSettings.UserGuide);
                string lcMessage = "Attempting to open documentation at: " + lcFullpath;
                _Logger.Info(lcMessage);
                if (File.Exists(lcFullpath))
                {
                    Process p = new Process();
                    // Shell execution opens the document with the program registered for its file
                    // type, instead of running it as an executable.
                    p.StartInfo = new ProcessStartInfo(lcFullpath) { UseShellExecute = true };
                    p.Start();
                }
                else
                {
                    // A missing guide is only logged; the activity log shows nothing.
                    lcMessage = "The file " + lcFullpath + " does NOT exist.";
                    _Logger.Error(lcMessage);
                }
            }
            catch (Exception ex)
            {
                string lcMesssage = MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " exception: " + ex.Source + "-" + ex.Message;
                _Logger.Error(lcMesssage);
            }
        }

        /// <summary>
        /// Shared enabling handler for the tools commands; they are always enabled.
        /// </summary>
        private void Tools_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DriveMapping_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The program is started from the install folder. Failures are only logged.
                Process.Start(new ProcessStartInfo(Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), _driveMapEXE)));
            }
            catch (Exception ex)
            {
                string lcMessage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMessage);
            }
        }

        private void NetworkSharing_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Same pattern as drive mapping: install folder plus the fixed exe name, with
                // failures only logged.
                Process.Start(new ProcessStartInfo(Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), _networkSharingEXE)));
            }
            catch (Exception ex)
            {
                string lcMessage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcMessage);
            }
        }

        private void btnTestInstaller_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds an extension from a fixed assembly name and a class name formed from it plus
        /// ".ConfigureAppExtension". It runs Execute only when CanExecute returns true. Any error
        /// is only logged, not shown in the window.
        /// </summary>
        private void btnTestExt_Click(object sender, RoutedEventArgs e)
        {
            LocalAppExtensionBase lAppExt = null;
            string lcAssemblyName = "RENVAREX.Bridge.Extensions.SendtoRevExtension";
            string lcIApExtClassName = lcAssemblyName + "." + "ConfigureAppExtension";
            string lcMessage = string.Format("Creating App Extension for: assembly name: {0} and classname {1}", lcAssemblyName, lcIApExtClassName);
            _Logger.Info(lcMessage);

            try
            {
                // The extension is created through the factory, as the Extensions tab does. If the
                // type is not a LocalAppExtensionBase, the cast throws and the error is only
                // logged.
                lAppExt = AppExtensionFactory.CreateLocalAppExtension(lcAssemblyName, lcIApExtClassName, this._sharedConfigSettings, this._runtimeContext);

                if (lAppExt.CanExecute())
                {
                    lAppExt.Execute();
                }
            }
            catch (Exception ex)
            {
                string lcErrorMessage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(lcErrorMessage);
            }
        }

        /// <summary>
        /// Only queues the worker, so the UI thread is not blocked while the managers initialize.
        /// </summary>
        private void InitializeActionManagers()
        {
            string lcMessage = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(lcMessage);

            // initialize the action managers on a QueuedUserWorkItem
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(InitializeActionManagersWorker));
        }

        /// <summary>
        /// Runs on a pool thread and goes through the managers one at a time. Each one is hooked
        /// before Initialize so that status raised during Initialize reaches the window. A manager
        /// that throws is reported, and the next one still runs.
        /// </summary>
        private void InitializeActionManagersWorker(object state)
        {
            string lcMessage = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(lcMessage);

            foreach (ActionManagerBase lActionManager in this._actionManagerList)
            {
                lcMessage = string.Format("Wire up and initialize Action Manager {0}", lActionManager.GetType().Name);
                _Logger.Info(lcMessage);

                // subscribe to interesting events
                lActionManager.StatusChangedEvent += new StatusChangedDelegate(this.ActionManagerStatusChangedHandler);

                // call the Initialize method; a manager that throws is shown in the window and
                // the others still run
                try
                {
                    lActionManager.Initialize();
                }
                catch (Exception ex)
                {
                    string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                    _Logger.Error(lcMesssage);
                    this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
                }
            }

            // call GUI after initializing
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(this.AfterInitializing), "Initialized All Action Managers");
        }

        /// <summary>
        /// Runs the folder or configuration action a later launch names, with the local manager
        /// built for it, reporting to this window. That manager is not initialized, so the local
        /// extension the running managers already started is not started again.
        /// </summary>
        public void ExecuteActionManager(ActionManagerBase actionManager)
        {
            // Subscribes before queueing, so no status raised during Execute is missed. The
            // subscription is removed here only by a Disabled status or by CleanupActionManagers.
            actionManager.StatusChangedEvent += new StatusChangedDelegate(this.ActionManagerStatusChangedHandler);
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    actionManager.Execute();
                }
                catch (Exception ex)
                {
                    string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                    _Logger.Error(lcMesssage);
                    this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
                }
            });
        }

        /// <summary>
        /// Only queues the worker and returns; called from AfterInitializing on the UI thread.
        /// </summary>
        private void ExecuteActionManagers()
        {
            string lcMessage = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(lcMessage);

            // execute the action managers on a QueuedUserWorkItem
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ExecuteActionManagersWorker));
        }

        /// <summary>
        /// Executes the managers one after another on the same pool thread, so a long Execute
        /// delays the ones after it and the closing message. An exception in one is reported, and
        /// the rest still run.
        /// </summary>
        private void ExecuteActionManagersWorker(object state)
        {
            string lcMessage = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(lcMessage);

            foreach (ActionManagerBase lActionManager in this._actionManagerList)
            {
                lcMessage = string.Format("Executing Action Manager {0}", lActionManager.GetType().Name);
                _Logger.Info(lcMessage);

                // call the Execute method
                try
                {
                    lActionManager.Execute();
                }
                catch (Exception ex)
                {
                    string lcMesssage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                    _Logger.Error(lcMesssage);
                    this.UpdateOnscreenStatus(MessageTypes.Error, lcMesssage);
                }
            }

			// call GUI after execution ends
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(this.UpdateOnUIThread), "Executed All Action Managers");
        }

		/// <summary>
		/// Runs on the UI thread as the link between initialization and execution. It reports the
		/// message and then queues execution.
		/// </summary>
		private void AfterInitializing(string data)
		{
			UpdateOnscreenStatus(MessageTypes.Process, data);

			// execute the action managers on a QueuedUserWorkItem
			this.ExecuteActionManagers();
		}

		/// <summary>
		/// Last step of the startup chain; it only shows the completion message passed by the
		/// execution worker.
		/// </summary>
		private void UpdateOnUIThread(string data)
		{
			string lcMessage = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
			_Logger.Info(lcMessage);

			UpdateOnscreenStatus(MessageTypes.Process, data);
		}
	}
}
