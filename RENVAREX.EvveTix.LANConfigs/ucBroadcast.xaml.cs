/*
 * Hosts the server side of LAN configuration sharing: the user can start and stop a broadcast of
 * the LANConfigSettings taken from the DataContext, or hand off to the separate client program.
 * Routed command handlers drive the flow. StartService_Executed calls InitializeMembers to capture
 * the settings, then builds a LANConfigManager and starts its server, and StopService_Executed
 * stops that same manager. The shared _isRunning flag feeds StopService_CanExecute. Each start or
 * stop also flips the two buttons, locks or unlocks the port and interval text boxes, and raises
 * BroadcastStarted or BroadcastEnded. The handlers log exceptions rather than rethrowing them.
 */
using RENVAREX.EvveTix.BridgeShared.LANConfigs;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;

namespace RENVAREX.EvveTix.LANConfigs
{
    /// <summary>
    /// Interaction logic for ucBroadcast.xaml
    /// </summary>
    public partial class ucBroadcast : UserControl
    {
        /// <summary>
        /// Captured once from DataContext by InitializeMembers and not refreshed afterwards, even
        /// if DataContext later changes.
        /// </summary>
        private LANConfigSettings _configSettings;
        /// <summary>
        /// Holds the manager whose server is running, so StopService_Executed stops the same
        /// instance that StartService_Executed started.
        /// </summary>
        private LANConfigManager _lanConfigManager;
        /// <summary>
        /// True only between a StartServer call that returned and a StopServer call that returned;
        /// StopService_CanExecute reads it.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Named by the short type name, so log entries appear under ucBroadcast rather than a
        /// namespace-qualified name.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(ucBroadcast).Name);
        /// <summary>
        /// Fires when the configuration broadcast service has started.
        /// </summary>
        public event EventHandler BroadcastStarted;

        /// <summary>
        /// Fires when the configuration broadcast service has ended
        /// </summary>
        public event EventHandler BroadcastEnded;

        public ucBroadcast()
        {
            // For example, this gives "Class ucBroadcast Method .ctor called.", since a
            // constructor's reflected name is .ctor.
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            try
            {
                InitializeComponent();
                // If DataContext is still null here, nothing is captured, and
                // StartService_Executed calls InitializeMembers again.
                InitializeMembers();
            }
            catch (Exception ex)
            {
                // Failures during construction are only logged, and the constructor still returns
                // normally.
                mName = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(mName);
            }
        }

        /// <summary>
        /// Determines whether or not the command can execute and if so sets the property accordingly.
        /// </summary>
        private void StartService_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            try
            {
                // Start is always reported as executable; while broadcasting, repeat starts are
                // blocked only through the Start button's IsEnabled flag set below.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                mName = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(mName);
            }

        }

        /// <summary>
        /// Start the service
        /// </summary>
        private void StartService_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            try
            {

                // Tries again to capture the settings, since the constructor may have run before
                // DataContext was set.
                InitializeMembers();

                // With no captured settings the command does nothing and shows no message.
                if (_configSettings != null)
                {
                    // A new Server-mode manager replaces the None-mode one from
                    // InitializeMembers, so every Start builds a manager in Server mode.
                    _lanConfigManager = new LANConfigManager(LANConfigManager.AppModes.Server, _configSettings);
                    // If StartServer throws, the remaining lines are skipped: _isRunning stays
                    // false, no event fires and the controls keep their state.
                    _lanConfigManager.StartServer();
                    OnBroadcastStarted();
                    _isRunning = true;
                    // Locks the port and interval text boxes so the settings can't be edited while
                    // the server runs.
                    UpdateControls(false);
                    btnStartLANConfigServer.IsEnabled = false;
                    btnStopLANConfigServer.IsEnabled = true;
                }
            }
            catch(Exception ex)
            {
                var msg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(msg);
                // Start failures are also shown to the user, using the same text that was written
                // to the log.
                MessageBox.Show(string.Format("Unable to start configuration broadcasting: {0}",msg),"Error",MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Determines whether or not the command can execute.
        /// </summary>
        private void StopService_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            // Stop is executable only after a successful start and before a successful stop.
            if (_isRunning)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void StopService_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            try
            {
                // A null manager means the settings were never captured, so there is nothing to
                // stop.
                if (_lanConfigManager != null)
                {
                    // If StopServer throws, _isRunning stays true and the text boxes stay locked;
                    // the error is only logged, not shown.
                    _lanConfigManager.StopServer();
                    _isRunning = false;
                    OnBroadcastEnded();
                    UpdateControls(true);
                    btnStartLANConfigServer.IsEnabled = true;
                    btnStopLANConfigServer.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                mName = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(mName);
            }
        }


        private void LaunchClient_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Launching the client is always allowed.
            e.CanExecute = true;
        }

        private void LaunchClient_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            try
            {
                this.Cursor = Cursors.Wait;

                // The same name is used as the process name to search for and, with .exe appended,
                // as the file to start from this assembly's folder.
                string appName = "HIT.EvveTix.LANConfigsClient";
                
                // Keeps only processes with this name whose main module path contains it; reading
                // MainModule can throw for some processes, and that ends in the catch block.
                var runningProcess = Process.GetProcessesByName(appName).FirstOrDefault(p =>p.MainModule.FileName.Contains(appName));

                // When a matching client is already running, nothing is started and this
                // application keeps running.
                if (runningProcess == null)
                {
                    //The application is not currently running, start it up
                    _Logger.Info(string.Format("{0} is not currently running, it will be started up",appName));
                    // Makes this assembly's folder the current directory before the start, so the
                    // client, started without an explicit working directory, inherits it.
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                    // For an assembly in folder D this starts D\HIT.EvveTix.LANConfigsClient.exe.
                    Process.Start(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)+"\\"+appName +".exe");
                    
                    // Hands off to the client by ending this application; reached only if
                    // Process.Start did not throw.
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                mName = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(mName);
                MessageBox.Show(string.Format("Unable to start the LAN Configuration client app: {0}", mName));
            }
            finally
            {
                // Restores the cursor whether the launch succeeded, was skipped or failed.
                this.Cursor = Cursors.Arrow;
            }
                
        }
        #region Private methods
        /// <summary>
        /// Gets a reference to the context object and creates the configuration manager.
        /// </summary>
        private void InitializeMembers()
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);

            try
            {
                // The settings are taken only once; a DataContext that is not a LANConfigSettings
                // makes the cast throw, which is logged and leaves both fields unset.
                if (_configSettings == null && DataContext != null)
                {
                    _configSettings = (LANConfigSettings)DataContext;
                }
                if(_lanConfigManager == null && _configSettings != null)
                {
                    // Created in None mode as a placeholder; StartService_Executed replaces it
                    // with a Server-mode manager.
                    _lanConfigManager = new LANConfigManager(LANConfigManager.AppModes.None, _configSettings);
                }
               
            }
            catch (Exception ex)
            {
                mName = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(mName);
            }
        }

        /// <summary>
        /// Enables or disables the four editable port and interval text boxes together; the callers
        /// set the buttons separately.
        /// </summary>
        private void UpdateControls(bool isEnabled)
        {

            txtLANConfigBroadcastPort.IsEnabled = isEnabled;
            txtBroadcastInterval.IsEnabled = isEnabled;
            txtHTTPServicePort.IsEnabled = isEnabled;
            txtNETTCPServicePort.IsEnabled = isEnabled;

        }

        private void OnBroadcastStarted()
        {
            // Handlers run synchronously inside StartService_Executed, so an exception thrown by
            // one of them ends up in that method's catch block.
            if(BroadcastStarted != null)
            {
                BroadcastStarted(this, EventArgs.Empty);
            }
        }

        private void OnBroadcastEnded()
        {
            // Raised only after StopServer has returned without error.
            if(BroadcastEnded != null)
            {
                BroadcastEnded(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
