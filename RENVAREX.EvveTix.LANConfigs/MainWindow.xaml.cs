/*
 * Runs the main window of the LAN config tool. The constructor wires the window to the events of
 * two user controls, the receiver and the broadcaster, and loads settings from a config file whose
 * name comes from appSettings. It wraps those settings in a LANConfigManager that becomes the
 * DataContext, then reads any /Mode: arguments to set the mode and pick a tab. All status text,
 * from this class or from control events, goes through UpdateOnscreenStatus, which adds a colored
 * line to the activity log on the UI thread. Startup arguments must be stored before
 * InitializeMainWindow runs, because that method reads them.
 */
using RENVAREX.EvveTix.BridgeShared.LANConfigs;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace RENVAREX.EvveTix.LANConfigs
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A static logger shared by every instance and named by the class's short name, so each
        /// entry reads "MainWindow" rather than the full namespace.
        /// </summary>
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(MainWindow).Name);
        /// <summary>
        /// Set only after the settings file has loaded. If loading throws before that point, it
        /// stays null.
        /// </summary>
        private LANConfigManager _lcManager = null;
        /// <summary>
        /// Stays null when no arguments were passed or the list was empty, so the mode loop in
        /// InitializeMainWindow is skipped.
        /// </summary>
        private StartupEventArgs _startupArgs = null;
        private LANConfigSettings _configSettings = null;

        /// <summary>
        /// Without startup arguments the code never sets the mode, so the manager keeps
        /// AppModes.None and the tab stays as the XAML defines it.
        /// </summary>
        public MainWindow()
        {
            // Get the current method. Really useful for debugging stuff.
            String currentMethod = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(currentMethod);

            try
            {
                InitializeComponent();
                InitializeMainWindow();
            }
            catch (Exception ex)
            {
                currentMethod = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(currentMethod);
                // UpdateOnscreenStatus catches its own exceptions, so reporting a failure here
                // cannot throw again out of the constructor.
                UpdateOnscreenStatus(MessageTypes.ERROR, currentMethod);
            }
        }

        public MainWindow(StartupEventArgs startupArgs)
        {
            // Get the current method. Really useful for debugging stuff.
            String currentMethod = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(currentMethod);

            try
            {
                InitializeComponent();

                // Capture the args for later processing.
                if ((startupArgs != null) && (startupArgs.Args.Length > 0))
                {
                    // An args object with an empty array is treated the same as no args at all.
                    _startupArgs = startupArgs;
                }

                // This must follow the capture above, because InitializeMainWindow checks
                // _startupArgs to apply the mode.
                InitializeMainWindow();
            }
            catch (Exception ex)
            {
                currentMethod = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(currentMethod);
                UpdateOnscreenStatus(MessageTypes.ERROR, currentMethod);
            }
        }

        public void InitializeMainWindow()
        {
            String currentMethod = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(currentMethod);

            try
            {
                // log4net is configured from the application's config at this point, which is
                // after the constructor's first Info call has already run.
                log4net.Config.XmlConfigurator.Configure();

                // Settle down...then listen up!
                this.ucReceiver.WorkflowStatusChanged += new ucReceiver.WorkflowStatusChangedHandler(WorkflowStatusChanged);
                // Subscribing happens here, and ExitCommand_Executed removes the same handlers.
                // The method is public, so calling it a second time would subscribe twice and
                // every status line would appear twice.
                this.ucReceiver.WorkflowCompleted += WorkflowCompleted;

                this.ucBroadcast.BroadcastStarted += new System.EventHandler(BroadcastStarted);
                this.ucBroadcast.BroadcastEnded += new System.EventHandler(BroadcastEnded);

                _Logger.Info("**********LANConfigs application started**********");
                currentMethod = "LANConfig is running.";
                _Logger.Info(currentMethod);
                UpdateOnscreenStatus(MessageTypes.INFO, currentMethod);

                // Load the configs from the application's configs section.
                string lanconfigsSettingsIpath = ConfigurationManager.AppSettings["LANConfigsFilename"];
                // The relative name from LANConfigsFilename is joined to the install folder. For
                // example, "LANConfigs.config" under C:\App becomes C:\App\LANConfigs.config. If
                // the setting is missing, AppSettings yields null, Path.Combine throws, and the
                // catch below reports it.
                FileInfo fi = new FileInfo(Path.Combine(RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs.ConfigHelper.GetInstalledAppPath(), lanconfigsSettingsIpath));
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = fi.FullName;
                currentMethod = string.Format("This config file's fullname is: {0}", fi.FullName);
                _Logger.Info(currentMethod);
                // Opens the mapped file as though it were an exe config file, so LANConfigSettings
                // reads its sections with the normal ConfigurationManager API.
                System.Configuration.Configuration configSet = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                _configSettings = new LANConfigSettings(configSet);

                _Logger.Info("InitializeMainWindow just after setting _configSettings.");
                if (_configSettings != null)
                {
                    // Create the LANConfigManager object and load it up.
                    _lcManager = new LANConfigManager(LANConfigManager.AppModes.None, _configSettings);
                    // XAML bindings in the window resolve against the manager's settings object,
                    // not against the window itself.
                    this.DataContext = _lcManager.LANConfigSettings;
                }
                else
                {
                    _Logger.Fatal("Error: the LANConfigSettings object is null.");
                }

                // Work through args...
                _Logger.Info("Now working with the command line arguments.");
                if (_startupArgs != null)
                {
                    // The mode is reset before the loop, so the last recognized argument wins. For
                    // example, "/Mode:Server /Mode:Receiver" ends in Receiver mode with tab 1
                    // selected.
                    _lcManager.CurrentAppMode = LANConfigManager.AppModes.None;

                    foreach (string arg in _startupArgs.Args)
                    {
                        // Show the arg on the status log.
                        String startupArg = string.Format("Start up {0} ", arg);
                        _Logger.Info(startupArg);
                        // Every argument is echoed to the log and the screen, including ones that
                        // match no mode.
                        UpdateOnscreenStatus(MessageTypes.INFO, startupArg);

                        // The match is exact and case-sensitive, so "/mode:server" leaves the mode
                        // at None.
                        if (arg.Equals("/Mode:Server"))
                        {
                            _lcManager.CurrentAppMode = LANConfigManager.AppModes.Server;
                            // Assumes the Server tab is first in tabModes and the Receiver tab
                            // second.
                            this.tabModes.SelectedIndex = 0;
                            currentMethod = "Running in Server mode";
                            _Logger.Debug(currentMethod);
                            UpdateOnscreenStatus(MessageTypes.INFO, currentMethod);
                        }

                        if (arg.Equals("/Mode:Receiver"))
                        {
                            _lcManager.CurrentAppMode = LANConfigManager.AppModes.Receiver;
                            this.tabModes.SelectedIndex = 1;
                            currentMethod = "Running in Receiver mode";
                            _Logger.Debug(currentMethod);
                            UpdateOnscreenStatus(MessageTypes.INFO, currentMethod);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                currentMethod = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(currentMethod);
                UpdateOnscreenStatus(MessageTypes.ERROR, currentMethod);
            }
        }

        /// <summary>
        /// Safe to call from any thread. Dispatcher.Invoke is synchronous, so a background caller
        /// waits until the line has been added to the log.
        /// </summary>
        private void UpdateOnscreenStatus(MessageTypes messageType, string Message)
        {
            // Get the current method. Really useful for debugging stuff.
            String currentMethod = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(currentMethod);

            try
            {
                // Access the Window's current dispatcher, meaning the UI thread...
                this.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                        delegate ()
                        {
                            Paragraph paragraph = new Paragraph(new Run(Message));
                            // Colors by type: DATA and unknown types are black, ERROR is red, INFO
                            // is blue and SUCCESS is green.
                            switch (messageType)
                            {
                                case MessageTypes.DATA:
                                    paragraph.Foreground = Brushes.Black; // Normally black for data.
                                    break;
                                case MessageTypes.ERROR:
                                    paragraph.Foreground = Brushes.Red; // Errors always red.
                                    break;
                                case MessageTypes.INFO:
                                    paragraph.Foreground = Brushes.Blue; // Informational responses always blue.
                                    break;
                                case MessageTypes.SUCCESS:
                                    paragraph.Foreground = Brushes.Green; // Success is always green.
                                    break;
                                default:
                                    paragraph.Foreground = Brushes.Black; // Otherwise black.
                                    break;
                            }
                            this.rtbActivityLogText.Document.Blocks.Add(paragraph);
                            // Keeps the newest line in view after each addition.
                            this.rtbActivityLogText.ScrollToEnd(); // Always scroll to bottom.
                        }));
            }
            catch (Exception ex)
            {
                // Failures here are only logged, because reporting them on screen would call this
                // same method again.
                currentMethod = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(currentMethod);
            }
        }

        private void ExitCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Get the current method. Really useful for debugging stuff.
            String currentMethod = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(currentMethod);

            try
            {
                // Only a Yes answer goes on to shutdown; No leaves the application running with
                // all handlers attached.
                if (MessageBox.Show("Are you sure you want to shutdown?", "Confirm shutdown", MessageBoxButton.YesNo, MessageBoxImage.Question).Equals(MessageBoxResult.Yes))
                {
                    _Logger.Info("**********LANConfigs application ended**********");
                    currentMethod = "Application is closing down now.";
                    UpdateOnscreenStatus(MessageTypes.INFO, currentMethod);

                    // Settle down...then take your ball and go home!
                    this.ucReceiver.WorkflowStatusChanged -= new ucReceiver.WorkflowStatusChangedHandler(WorkflowStatusChanged);
                    this.ucReceiver.WorkflowCompleted -= WorkflowCompleted;

                    this.ucBroadcast.BroadcastStarted -= new System.EventHandler(BroadcastStarted);
                    this.ucBroadcast.BroadcastEnded -= new System.EventHandler(BroadcastEnded);
                    // Handlers are removed before shutdown, so status events raised during
                    // teardown no longer reach this window.
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                currentMethod = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(currentMethod);
                UpdateOnscreenStatus(MessageTypes.ERROR, currentMethod);
            }
        }

        public void WorkflowStatusChanged(object sender, WorkFlowEventArgs e)
        {
            // Passes the receiver's status text through unchanged and always shows it as INFO.
            UpdateOnscreenStatus(MessageTypes.INFO, e.StatusMessage);
        }

        public void WorkflowCompleted(object sender, EventArgs e)
        {
            // Shown in green once the receiver reports that its workflow is finished.
            UpdateOnscreenStatus(MessageTypes.SUCCESS, "SUCCESS: Receiver workflow successfully completed.");
        }

        /// <summary>
        /// Called when the broadcast thread is started in the ucBroadcast user control. Shows any status messages on the main UI.
        /// Also disables the Exit button to keep the user from shutting down the application during processing.
        /// </summary>
        public void BroadcastStarted(object sender, EventArgs e)
        {
            UpdateOnscreenStatus(MessageTypes.INFO, "Broadcast started...");
            this.btnExit.IsEnabled = false;
        }

        /// <summary>
        /// Called when the broadcast thread is finished in the ucBroadcast user control. Shows any status messages on the main UI.
        /// Also enables the Exit button so the user can exit the application. A message is displayed when the process finished.
        /// </summary>
        public void BroadcastEnded(object sender, EventArgs e)
        {            
            UpdateOnscreenStatus(MessageTypes.INFO, "Broadcast ended");
            this.btnExit.IsEnabled = true;
        }
    }
}
