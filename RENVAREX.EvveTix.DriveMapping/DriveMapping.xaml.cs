using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input; // for CommandBinding class
using System.Windows.Threading; // for Dispatcher class and Action Delegate
using System.Reflection; // for MethodBase.GetCurrentMethod()
using System.IO; // for DirectoryInfo


#region Log4net
// Initialize the Logger //
using log4net;
#endregion
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.SystemManager;

using BroadcastReceiver = RENVAREX.EvveTix.BridgeShared.LANConfigs.BroadcastReceiver;
using ReceiverStatus = RENVAREX.EvveTix.BridgeShared.LANConfigs.ReceiverStatus;

using System.Configuration; // needed for ConfigurationManager.AppSettings[]

namespace RENVAREX.EvveTix.DriveMapping
{
    #region Enums
    // Wizard-browse mode enums
    public enum FormModes { SHARINGDIRECTORY, EXISTINGSHARES, MAPPINGDRIVE, SETTING };
    #endregion



    /// <summary>
    /// Interaction logic for DriveMapping.xaml
    /// </summary>
    public partial class DriveMapping: System.Windows.Window
    {
        #region Local Variables
        /* Tracking variables */
        /* Mapping manager object with all business & state logic. */
        private MappingManager _mappingMgr = new MappingManager();

        private string _controlPanelLaunchCmd = "control";
        private string _deviceMgrLaunchCmd = "devmgmt.msc";

        /* State variables */
        private FormModes _currentFormMode = FormModes.MAPPINGDRIVE;

        /* Field to track validation errors in the mapping tab:
         * A drive cannot be mapped until all fields are valid.
         */
        private int _mappingValidationErrors = 0;

        #endregion

        #region Logger

        /* 
           Logger named after this type.
        */
        private static ILog _Logger = LogManager.GetLogger(typeof(DriveMapping).Name);

        #endregion

        #region Constructors
        public DriveMapping()
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            InitializeComponent();

            if (_mappingMgr != null)
            {
                /* Assign the MappingManager object as the window's
                 * DataContext. Then WPF will resolve every UI element
                 * {Binding ...} tag using reflection.
                 */
                this.DataContext = _mappingMgr;

                /*
                 * Prepare the objects for accepting drive location
                 * broadcasts from LAN and for mapping drives with a Broadcast.
                 * 
                 */
                PrepareSettingsandBroadcastReceiver();
                PopulateAvailableDriveLetters();
                ListenForBroadcast();
            }
        }
        #endregion

        #region Class Methods

        /*******  Begin Broadcast & Disk Mapping  ********/

        private void PrepareSettingsandBroadcastReceiver()
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            if (_mappingMgr != null && _mappingMgr.BroadcastSettings != null)
            {
                _mappingMgr.BroadcastSettings.BroadcastPort = Convert.ToInt32(
                    ConfigurationManager.AppSettings["broadcastPort"]);

                _mappingMgr.BroadcastSettings.BroadcastInterval = Convert.ToInt32(
                    ConfigurationManager.AppSettings["broadcastInterval"]);
            }

            _mappingMgr.CreateBroadcastReceiver();

            /* The receiver is now ready to listen for messages.
             * Subscribe this instance to handle data receipt events. */
            _mappingMgr.BroadcastReceiver.ReceivedDataEvent += Receiver_ReceivedDataEvent;
        }

        /// <summary>
        /// Arrange for cmbDriveLetters to display only available drive letters for drive mapping.
        /// </summary>
        private void PopulateAvailableDriveLetters()
        {
            cmbDriveLetters.ItemsSource = SystemHelper.ListAvailableDriveLetters();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtSystemDetails.Text = _mappingMgr.SystemDetails.StatusDetails;
        }

        private void lnkControlPanel_Click(object sender, RoutedEventArgs e)
        {
             SystemHelper.ExecuteCommandWithResults(_controlPanelLaunchCmd);
        }

        private void lnkDeviceManager_Click(object sender, RoutedEventArgs e)
        {
            SystemHelper.ExecuteCommandWithResults(_deviceMgrLaunchCmd);
        }

        private void Exit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mappingMgr.BroadcastReceiver.Status != ReceiverStatus.IDLE)
            {
                _mappingMgr.BroadcastReceiver.CancelListen();
            }
            Close();
        }

        private void StartListenForBroadcast_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_mappingMgr.BroadcastReceiver != null)
            {
                switch (_mappingMgr.BroadcastReceiver.Status)
                {
                    case ReceiverStatus.IDLE:
                        e.CanExecute = true;
                        break;
                    case ReceiverStatus.LISTENING:
                        e.CanExecute = false;
                        break;
                    case ReceiverStatus.CANCELING:
                        e.CanExecute = false;
                        break;
                    default:
                        e.CanExecute = true;
                        break;
                }
            }
        }

        private void StartListenForBroadcast_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);
            ListenForBroadcast();
        }

        private void StopListenForBroadcast_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_mappingMgr.BroadcastReceiver != null)
            {
                switch (_mappingMgr.BroadcastReceiver.Status)
                {
                    case ReceiverStatus.IDLE:
                        e.CanExecute = false;
                        break;
                    case ReceiverStatus.LISTENING:
                        e.CanExecute = true;
                        break;
                    case ReceiverStatus.CANCELING:
                        e.CanExecute = false;
                        break;
                    default:
                        e.CanExecute = false;
                        break;
                }
            }
        }

        private void StopListenForBroadcast_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            _mappingMgr.BroadcastReceiver.CancelListen();
            logMessage = "Stopped listening for network broadcast.";
            txtStatusText.Text = logMessage;
        }

        /// <summary>
        /// Use _mappingMgr.BroadcastReceiver to listen for network
        /// broadcasts.  As messages arrive process them as long as
        /// they're in the format {login}|{network-resource}.  Messages
        /// in that format will contain all information required to perform
        /// a network disk mapping for the user.
        /// </summary>
        private void ListenForBroadcast()
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            _mappingMgr.BroadcastReceiver.BeginListen();
            logMessage = "Listening for network broadcast...";
            txtStatusText.Text = logMessage;
        }

        /// <summary>
        /// This event will be raised when a packet has been received from the
        /// broadcast sender.  This can be used to act upon the packet for 
        /// status/reporting purposes
        /// </summary>
        /// <param name="sender">The BroadcastReceiver object</param>
        /// <param name="e">EventArgs</param>
        private void Receiver_ReceivedDataEvent(BroadcastReceiver sender, EventArgs e)
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            // If the data is valid extract the network path name
            // and a prompt to map a local drive letter to the
            // network path name should be issued.

            // Perform the stop listening SYNCHRONOUSLY.
            if (_mappingMgr.BroadcastReceiver != null &&
                !string.IsNullOrEmpty(_mappingMgr.BroadcastReceiver.DataReceived))
            {
                _mappingMgr.BroadcastReceiver.CancelListen();

                logMessage = "Received broadcast with " + _mappingMgr.BroadcastReceiver.DataReceived;
                _Logger.Info(logMessage);

                /* Any UI work on an object created on the UI thread
                 * must occur on the UI thread.  Invoke the UI code
                 * starting at UpdateOnUIThread_AfterDataReceived */
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateOnUIThread_AfterDataReceived));
            }
        }

        /// <summary>
        /// All UI work on data received from a LAN broadcast listener.
        /// This method must be invoked to occur on the UI thread.
        /// </summary>
        private void UpdateOnUIThread_AfterDataReceived()
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            logMessage = "Received this broadcast message: " + _mappingMgr.BroadcastReceiver.DataReceived;
            txtStatusText.Text = logMessage;

            // Assuming the data received was in the expected format,
            // transfer the data received into the user account
            // and network path fields for mapping.
            string[] parts = _mappingMgr.BroadcastReceiver.DataReceived.Split('|');
            if (parts != null && (parts.Length == 2))
            {
                // Transfer network user name part of path into User.Account.
                _mappingMgr.MappedDrive.NetworkUserAccount.Username = parts[0];

                // Transfer remainder of path to mapping path.
                _mappingMgr.MappedDrive.Sharename = parts[1];

                btnMapDrive.IsEnabled = true;
                logMessage = "Select a drive letter and then click Map Drive to map " + _mappingMgr.MappedDrive.Sharename + " to a local drive letter.";
                if (MessageBox.Show(logMessage, "Choose a Drive Letter", MessageBoxButton.OKCancel, MessageBoxImage.Information, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    cmbDriveLetters.Focus();
                }
            }
            else
            {
                logMessage = "The data received " +
                    _mappingMgr.BroadcastReceiver.DataReceived +
                    " is not in the intended format.";
                _Logger.Warn(logMessage);
                txtStatusText.Text = logMessage;
            }
        }

        private void MappingValidationError(object sender,
            ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            { _mappingValidationErrors++; }
            if (e.Action == ValidationErrorEventAction.Removed)
            { _mappingValidationErrors--; }
        }

        /// <summary>
        /// Change form mode from one box to another
        /// </summary>
        private void tbUIModes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            /* Based on which tab is currently selected, assign the relative 
             * FormMode.
             */
            if (tbMappingDrive.IsSelected)
            {
                _currentFormMode = FormModes.MAPPINGDRIVE;
            }
            if (tbSettings.IsSelected)
            {
                _currentFormMode = FormModes.SETTING;
            }
        }

        private void MapDrive_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_currentFormMode == FormModes.MAPPINGDRIVE) &&
                    _mappingValidationErrors == 0;
        }

        private void MapDrive_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            /* After clicking the MapDrive button disable further clicks
             * until the mapping attempt has finished.
             */ 
            btnMapDrive.IsEnabled = false;

            if (IsPreparedToMap())
            {
                MapDrive();
                

                if (_mappingMgr.MappedDrive.DriveIsMapped)
                {
                    
                    logMessage = "Success: Local drive letter " +
                        _mappingMgr.MappedDrive.LocalDriveLetter +
                        " has been mapped to " + _mappingMgr.MappedDrive.Sharename + ".";
                    _Logger.Info(logMessage);
                    txtStatusText.Text = logMessage;

                    /* Assuming the drive was mapped according to the user's request,
                     * disable the map drive button to prevent the user from
                     * making further attempts.
                     */
                    btnMapDrive.IsEnabled = false;
                }
                else
                {
                    /* Assuming the drive was not mapped according to the user's request,
                     * re-enable the map drive button to allow the user to make another
                     * attempt.
                     */
                    logMessage = "Warning: Unable to map " +
                        _mappingMgr.MappedDrive.LocalDriveLetter +
                        " to network share " + _mappingMgr.MappedDrive.Sharename + ".";
                    _Logger.Warn(logMessage);
                    txtStatusText.Text = logMessage;

                    btnMapDrive.IsEnabled = true;
                }
            }
            else
            {
                logMessage = "Not prepared to map drive";
                _Logger.Warn(logMessage);
                txtStatusText.Text = logMessage;

                btnMapDrive.IsEnabled = true;
            }
        }

        /// <summary>
        /// Make the correct call to disconnect a pre-existing mapped drive for
        /// a network share if it exists.
        /// </summary>
        /// <returns>True when intended drive is not already mapped to the 
        /// network share; False when another drive is mapped to the network
        /// share.</returns>
        private bool IsPreparedToMap()
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            bool retVal = false;

            try
            {
                if (_mappingMgr.AnotherDriveIsAlreadyMapped(
                    _mappingMgr.MappedDrive.Sharename))
                {
                    /*When another drive has been detected as having been 
                     * mapped to the same network root as the one that will
                     * be used to satisfy the LAN broadcast,  report this
                     * condition to the user so they can decide whether 
                     * the other mapped drive should be disconnected and 
                     * potentially lose untracked changes or whether to 
                     * abort the mapping operation.
                     */

                    DirectoryInfo networkpath = new DirectoryInfo(_mappingMgr.MappedDrive.Sharename);
                    List<MappedDrive> drives= _mappingMgr.RetrieveMappedDrivesByRoot(networkpath);
                    if (drives != null && drives.Count > 0)
                    {
                        // retrieve details on each already mapped drive

                        foreach (MappedDrive d in drives)
                        {
                            logMessage =  "The " +
                                d.LocalDriveLetter +
                                " drive letter is already mapped to " +
                                d.Sharename + ".\n";

                            logMessage += "Disconnect this drive?";
                            if (MessageBox.Show(logMessage, "Disconnect existing drive?",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question,
                                MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                /* Assuming the user wants to disconnect another 
                                 * already mapped drive, disconnect it here before
                                 * returning from this method. */

                                logMessage = "The drive " +
                                    d.LocalDriveLetter + " will be disconnected from network share " +
                                    d.Sharename + ".";
                                _Logger.Info(logMessage);
                                txtStatusText.Text = logMessage;
                                d.DisconnectDrive();
                                _mappingMgr.PopulateExistingMappedDrives();
                                // the drive was disconnected above, so it no
                                // longer stands in the way of the new mapping
                                retVal = true;
                            }
                            else
                            {
                                /* Assuming the user does NOT want to disconnect another 
                                * already mapped drive, log that instead and notify
                                * the user.
                                */
                                logMessage = "Warning: Unable to map new drive because the " +
                                    d.LocalDriveLetter + " drive letter is still connected to " +
                                    d.Sharename + ".";
                                _Logger.Warn(logMessage);
                                txtStatusText.Text = logMessage;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        /* Assuming no drives are found that were specifically
                         * exclude from the search it is 'safe' to proceed to map
                         * a drive to the network share.
                         */
                        retVal = true;
                    }
                }
                else
                {
                    /* Assuming this drive is not already mapped,  it is 
                     * 'safe' to proceed to map a drive letter to
                     * the network share.
                     */
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Once all parameters have been set to map a drive, execute the 
        /// expected functionality.  This method will pass values to the
        /// MappedDrive object that maps the network resource to a local
        /// drive letter.
        /// </summary>
        private void MapDrive()
        {
            string logMessage = "Method " + 
                MethodBase.GetCurrentMethod().ReflectedType.Name + 
                "." 
                + MethodBase.GetCurrentMethod().Name + 
                " called.";
            _Logger.Info(logMessage);

            try
            {
                /* NEVER use the MessageBox output to show interal states.
                 * All debugging, logging information must be handed off
                 * to a LOG destination.
                 * */

                _mappingMgr.MappedDrive.NetworkUserAccount.Password =
                    pboxNetworkPassword.Password;
                _mappingMgr.MappedDrive.MapNetworkDrive();

                // Add the MappedDrive instance to the collection
                // of mapped drives.
                _mappingMgr.MappedDrives.Add(_mappingMgr.MappedDrive);

            }
            catch (Exception ex)
            {
               _Logger.Error(ex);
            }
        }

        private void lnkLogs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("Logs");
            }
            catch (Exception ex)
            {
                string exmsg = string.Format("{0}.{1} exception: {2}-{3}",
                    MethodBase.GetCurrentMethod().ReflectedType.Name,
                    MethodBase.GetCurrentMethod().Name,
                    ex.Source, ex.Message);

                _Logger.Error(exmsg);
            }
        }
        /*******  End Network & Disk Mapping  ********/

        #endregion Class Methods
    }
}
