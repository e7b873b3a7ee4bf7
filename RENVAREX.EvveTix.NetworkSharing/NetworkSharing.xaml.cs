using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Forms = System.Windows.Forms;

using RENVAREX.EvveTix.BridgeShared.SystemManager;
using System.Windows.Threading;
using System.Reflection;
using RENVAREX.EvveTix.BridgeShared.LANConfigs;

namespace RENVAREX.EvveTix.NetworkSharing
{
    /// <summary>
    /// The current mode follows the selected tab and controls whether CreateShare can run.
    /// </summary>
    public enum FormModes
    { SHARINGDIRECTORY, EXISTINGSHARES, MAPPINGDRIVE, SETTING };

    /// <summary>
    /// Interaction logic for NetworkSharing.xaml
    /// </summary>
    public partial class NetworkSharing : Window
    {

        //Logging injection
        private readonly static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(NetworkSharing).Name);

        private SharingManager _mgr;

        private BroadcastServer _broadcastServer;

        private int _sharingValidationErrors;

        private string _controlPanelLaunchCmd = "control";
        private string _deviceMgrLaunchCmd = "devmgmt.msc";

        private FormModes _currentFormMode;

        /// <summary>
        /// Property to ensure that _mgr is set before it is used.
        /// </summary>
        public SharingManager SharingManager
        {
            // The manager is created lazily on first read, so every handler that goes through this
            // property gets a manager. Setting it to null makes the next read build a fresh one.
            get
            {
                if (_mgr == null)
                {
                    _mgr = new SharingManager();
                }
                return _mgr;
            }
            set { _mgr = value; }
        }

        /// <summary>
        /// The DataContext comes from the XAML binding to the SharingManager property, and that
        /// binding triggers the lazy creation.
        /// </summary>
        public NetworkSharing()
        {
            InitializeComponent();
            if (_mgr != null)
            {
                this.DataContext = SharingManager;
            }
        }

        /// <summary>
        /// Event handler for the Loaded event in Window XAML
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtSystemDetails.Text = SharingManager.SystemDetails.StatusDetails;
            // The domain warning is advisory only: the tool carries on after OK is pressed.
            if (SharingManager.SystemDetails.IsDomainMember)
            {
                MessageBox.Show("WARNING: This PC is a member of the " + SharingManager.SystemDetails.DomainName + " Active Directory domain.  Consult your IT department before using this tool.", "PC is a member of a Domain", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
            }
        }


        /// <summary>
        /// Handler gets called to test that Command has been initialized (can be executed SharingManager.SharedDirectory.ShareWasCreated)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateShare_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (SharingManager.SharedDirectory.ShareWasCreated)
            {
                e.CanExecute = false;
            }
            else
            {
                // Creating is allowed only on the "Share a Directory" tab, and only while no bound
                // field reports a validation error. Once a share exists, this stays disabled for
                // the life of the window.
                e.CanExecute = _currentFormMode == FormModes.SHARINGDIRECTORY && _sharingValidationErrors == 0;
            }
        }

        /// <summary>
        /// Handler gets called to handle the Executed event for Command/
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateShare_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = @"Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + @"." + MethodBase.GetCurrentMethod().Name + @" called.";
            _Logger.Info(logMsg);

            try
            {
                if (SharingManager != null && SharingManager.SharedDirectory.LocalUserAccount != null)
                {
                    // The PasswordBox has no binding, so its password is copied in by hand. It
                    // must be set before CreateLocalUser runs.
                    SharingManager.SharedDirectory.LocalUserAccount.Password = pboxLocalPassword.Password;
                    // The account is created first. If that throws, the catch below skips share
                    // creation, so no share is created for that attempt.
                    SharingManager.SharedDirectory.LocalUserAccount.CreateLocalUser();
                    logMsg = @"New local user " + SharingManager.SharedDirectory.LocalUserAccount.Username + @" created.";
                    txtStatusText.Text = logMsg;
                }

                SharingManager.CreateSharedDirectory(SharingManager.SharedDirectory);
                // Reloading the share list lets the Existing Shares tab show the new share
                // straight away.
                SharingManager.PopulateExistingShares();
                // Turning off the button goes together with ShareWasCreated, which already keeps
                // CreateShare from running again.
                btnCreateShare.IsEnabled = false;

                logMsg = "Success: A new share with UNC: " + SharingManager.SharedDirectory.UNCPath + " was created.";
                _Logger.Info(logMsg);
                txtStatusText.Text = logMsg;
            }
            catch (Exception ex)
            {
                logMsg = string.Format("Error: Unable to create the local user account or shared directory, see log for details.");
                txtStatusText.Text = logMsg;
                _Logger.Error(ex);
            }

        }

        /// <summary>
        /// Handler gets called to test that Command has been initialized (can be executed).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteShare_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            // Marking the event handled stops the CanExecute query from routing any further.
            e.Handled = true;

        }

        /// <summary>
        /// Handler gets called to handle the Executed event for Command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteShare_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = @"Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + @"." + MethodBase.GetCurrentMethod().Name + @" called.";
            _Logger.Info(logMsg);

            SharedDirectory share = (SharedDirectory)lstvwShares.SelectedItem;
            if (share == null)
            {
                return;
            }
            // The dialog defaults to No, so pressing Enter does not delete anything.
            if (MessageBox.Show("Delete Confirmation: Permanently delete the share named: " + share.UNCPath + " and directory: " + share.FullPath, "Confirm Deletion", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)  //Default is NO!!
            {
                try
                {
                    SharingManager.DeletedSharedDirectory(share);
                    logMsg = "Share named " + share.ShareName + " and directory " + share.FullPath + " have been permanently deleted.";
                    _Logger.Info(logMsg);
                    txtStatusText.Text = logMsg;
                }
                //Note: the 'appropriate' exception according to .NET Directory documentation is IOException when directories are not empty.
                catch (IOException ioex)
                {
                    _Logger.Error(ioex);
                    logMsg = @"The directory " + share.FullPath + @" is in use by another process, close down all applications and try again?";
                    // This retry dialog defaults to Yes, because the user has already confirmed
                    // the deletion once.
                    if (MessageBox.Show(logMsg, "Retry Permanent Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            // The recursive flag removes the directory together with all of its
                            // contents.
                            Directory.Delete(share.FullPath, true);  
                            logMsg = @"The directory " + share.FullPath + @" has been permanently deleted.";
                        }
                        catch (IOException retryex)
                        {
                            _Logger.Error(retryex);
                            logMsg = @"The directory " + share.FullPath + @" is still in use and has not been deleted.";
                        }
                        txtStatusText.Text = logMsg;
                    }
                }

            }
        }

        /// <summary>
        /// Handler gets called to test that Command has been initialized (can be executed)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartBroadcast_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SharingManager.SharedDirectory.ShareWasCreated;
        }

        /// <summary>
        /// Handler gets called to handle the Executed event for Command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartBroadcast_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = @"Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + @"." + MethodBase.GetCurrentMethod().Name + @" called.";
            _Logger.Info(logMsg);

            if (SharingManager.SharedDirectory.ShareWasCreated)
            {
                // The settings check runs before the payload is built, so a missing
                // BroadcastSettings ends the attempt with a status message instead of starting a
                // server.
                if (SharingManager == null || SharingManager.BroadcastSettings == null)
                {
                    logMsg = @"Error: The Sharing Manager or BroadcastSettings are null, but must be set in order to Broadcast.";
                    _Logger.Error(logMsg);
                    txtStatusText.Text = logMsg;
                    return;
                }
                else
                {
                    //Build the syntax for the broadcast message.

                    string message = SharingManager.SharedDirectory.LocalUserAccount.FQUsername + "|" + SharingManager.SharedDirectory.UNCPath;
                    _Logger.Info(@"Now broadcasting message: " + message);
                    txtStatusText.Text = "Now broadcasting message: " + message;
                    // Each start builds a new server with the current port and interval settings,
                    // so edits made on the Settings tab apply to the next broadcast.
                    SharingManager.BroadcastSettings.BroadcastAddress = System.Configuration.ConfigurationManager.AppSettings["broadcastAddress"];
                    _broadcastServer = new BroadcastServer(SharingManager.BroadcastSettings, message);
                    _broadcastServer.Broadcast();
                    // Broadcast stays disabled while a broadcast runs. It is turned back on only
                    // when a running broadcast is stopped.
                    btnBroadcast.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Handler gets called to test that Command has been initialized (can be executed)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopBroadcast_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stop can run only after a broadcast has been started and while its server reports
            // BROADCASTING.
            e.CanExecute = SharingManager.SharedDirectory.ShareWasCreated && _broadcastServer != null && _broadcastServer.CurrentStatus == ServerStatuses.BROADCASTING;
        }

        /// <summary>
        /// Handler gets called to handle the Executed event for Command/
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopBroadcast_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = @"Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + @"." + MethodBase.GetCurrentMethod().Name + @" called.";
            _Logger.Info(logMsg);

            //ASSUMPTION:  Broadcast can only be stopped if there is an active broadcast in progress.
            if (_broadcastServer != null && _broadcastServer.CurrentStatus == ServerStatuses.BROADCASTING)
            {
                _broadcastServer.CancelBroadcast();
                logMsg = "Broadcasting has been stopped.";
                txtStatusText.Text = logMsg;
                _Logger.Info(logMsg);

                btnBroadcast.IsEnabled = true;
            }
        }

        /// <summary>
        /// Handler gets called to test that Command has been initialized (can be executed).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Handler gets called to handle the Executed event for Command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void lnkControlPanel_Click(object sender, RoutedEventArgs e)
        {
            SystemHelper.ExecuteCommandWithResults(_controlPanelLaunchCmd);
        }

        private void lnkDeviceManager_Click(object sender, RoutedEventArgs e)
        {
            SystemHelper.ExecuteCommandWithResults(_deviceMgrLaunchCmd);
        }

        /// <summary>
        /// Each tab is tested on its own, and the last match decides the mode. That mode gates
        /// CreateShare.
        /// </summary>
        private void tbUIModes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tbSharingDir.IsSelected)
            {
                _currentFormMode = FormModes.SHARINGDIRECTORY;
            }
            if (tbExistingShares.IsSelected)
            {
                _currentFormMode = FormModes.EXISTINGSHARES;
            }
            if (tbSettings.IsSelected)
            {
                _currentFormMode = FormModes.SETTING;
            }
        }

        /// <summary>
        /// This count depends on WPF raising one Added and one matching Removed per error. Every
        /// field on the sharing tab routes its Validation.Error here, so CreateShare stays disabled
        /// until every field's errors have cleared.
        /// </summary>
        private void SharingValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _sharingValidationErrors++;
            }
            if (e.Action == ValidationErrorEventAction.Removed)
            {
                _sharingValidationErrors--;
            }
        }

        ///<summary>
        ///Event handler for the Click event of btnFindDirectory in XAML
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFindDirectory_Click(object sender, RoutedEventArgs e)
        {
            string logMsg = @"Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + @"." + MethodBase.GetCurrentMethod().Name + @" called.";
            _Logger.Info(logMsg);

            Forms.FolderBrowserDialog dlgFolder = new Forms.FolderBrowserDialog();
            // Rooting the dialog at My Computer lets the user pick a folder on any drive.
            dlgFolder.RootFolder = Environment.SpecialFolder.MyComputer;
            try
            {
                if (dlgFolder.ShowDialog() == Forms.DialogResult.OK)
                {
                    // Writing the chosen folder to the bound FullPath updates the text box and
                    // re-runs its validation.
                    SharingManager.SharedDirectory.FullPath = dlgFolder.SelectedPath;
                }
            }
            catch(Exception ex)
            {
                _Logger.Error(ex);
            }
        }


        /// <summary>
        /// Hyperlink to View Logs in Window XAML
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // "Logs" is resolved against the process's current directory and opened through
                // the shell. If it fails, the failure is only logged.
                System.Diagnostics.Process.Start("Logs");
            }
            catch (Exception ex)
            {
                string logMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
            }

        }
    }
}
