/*
 * Edits a single user service setting in a WPF dialog, binding its details grid to that setting
 * and rebuilding the setting's type, environment mapping and name from two combo boxes. Validation
 * errors raised in the window are counted, and the Test Connection and Save and Close commands can
 * run only while that count is zero. Test Connection adds the setting to the shared user-settings
 * manager, asks a helper for the server time, and marks the setting tested and valid on a
 * non-empty answer. Save and Close only closes the window, and the Yes/No prompt in Window_Closing
 * then adds the setting or withdraws a new one.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using log4net;

using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared;

namespace RENVAREX.EvveTix.BridgeManager
{
    /// <summary>
    /// Interaction logic for DeviceInterfaceDetails.xaml
    /// </summary>
    public partial class DeviceInterfaceDetails : Window
    {
        #region Properties
        /// <summary>
        /// Shared configuration passed in by the caller; the constructor reads the user-settings
        /// manager from it, and the connection test hands it to the helpers.
        /// </summary>
        private SharedConfigSettings _sharedConfigSettings;
        public SharedConfigSettings SharedConfigSettings
        {
            get { return _sharedConfigSettings; }
            set { _sharedConfigSettings = value; }
        }

        /// <summary>
        /// The setting being edited; combo changes and test results write straight into this
        /// object.
        /// </summary>
        private UserServiceSetting _settingToEdit;
        public UserServiceSetting SettingtoEdit
        {
            get { return _settingToEdit; }
            set { _settingToEdit = value; }
        }

        /// <summary>
        /// Null when the shared settings carry no manager, in which case adding and removing do
        /// nothing and _isNewSetting is false.
        /// </summary>
        private UserServiceSettingsManager _ussManager;
        /// <summary>
        /// Captured once in the constructor, before Test Connection can add the setting, so
        /// Window_Closing can still tell a new setting from one that was already in the manager.
        /// </summary>
        private bool _isNewSetting;

        /// <summary>
        /// Filled and emptied by Window_Error as WPF reports errors added and removed.
        /// </summary>
        private ObservableCollection<ValidationError> _validationErrors = new ObservableCollection<ValidationError>();
        public ObservableCollection<ValidationError> ValidationErrors
        {
            get { return _validationErrors; }
            private set { _validationErrors = value; }
        }

        #endregion

        #region Events
        public event EventHandler EditCompleted;
        public event EventHandler EditCancelled;
        #endregion

        #region Constructor
        /// <summary>
        /// One logger shared by all instances, named after the class.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(DeviceInterfaceDetails).Name);

        public DeviceInterfaceDetails(SharedConfigSettings sharedConfigSettings, UserServiceSetting settingToEdit)
        {
            // For a constructor MethodBase reports the name ".ctor", so this logs "Class
            // DeviceInterfaceDetails Method .ctor called."
            string msg = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            SharedConfigSettings = sharedConfigSettings;
            SettingtoEdit = settingToEdit;
            _ussManager = sharedConfigSettings.UserServiceSettingsManager;
            // For example, a setting the caller has just created and not yet put in UserSettings
            // gives true, and one taken from that list gives false.
            _isNewSetting = _ussManager != null && !_ussManager.UserSettings.Contains(settingToEdit);

            // Named controls such as cmbServiceType exist only after InitializeComponent, so every
            // control access below must come after it.
            InitializeComponent();

            // The choices the selection handlers cast to, set before the bindings select the setting's own.
            cmbServiceType.ItemsSource = Enum.GetValues(typeof(ServiceTypes));
            cmbEnvironmentType.ItemsSource = Enum.GetValues(typeof(EnvironmentTypes));

            // Bindings under grdDetails resolve against the edited setting, so what the user types
            // changes that object directly.
            grdDetails.DataContext = SettingtoEdit;

            cmbServiceType.Focus();
        }
        #endregion

        #region Validation

        /// <summary>
        /// Current number of validation errors. Both ValidationError and Window_Error change it,
        /// and the two CanExecute handlers allow their commands only at zero.
        /// </summary>
        int _numberofErrors = 0;
        /// <summary>
        /// Each Added action raises the count by one, and any other action lowers it by one.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                ++_numberofErrors;
            }
            else
            {
                --_numberofErrors;
            }
        }

        /// <summary>
        /// Both selection handlers recompute from the current state of both combos, so the order in
        /// which the user picks them gives the same result.
        /// </summary>
        private void cmbServiceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateEditedSetting();
        }
        private void cmbEnvironmentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateEditedSetting();
        }
        private void UpdateEditedSetting()
        {
            // With no environment selected, the enum's default value is used for both the mapping
            // lookup and the name.
            EnvironmentTypes environmentType = default(EnvironmentTypes);
            string serviceTypeString = string.Empty;

            if (cmbEnvironmentType.SelectedItem != null)
            {
                environmentType = (EnvironmentTypes)cmbEnvironmentType.SelectedItem;
            }

            // With no service type selected nothing on the setting changes, even when the
            // environment selection did.
            if (cmbServiceType.SelectedItem != null)
            {
                SettingtoEdit.ServiceType = (ServiceTypes)cmbServiceType.SelectedItem;
                // The mapping is looked up by the pair of service type and environment, so
                // changing either combo can change it.
                SettingtoEdit.ServiceEnvironmentMapping = SharedConfigSettings.ServiceEnvironmentSettingsManager.GetMappingByTypes(SettingtoEdit.ServiceType, environmentType);

                if (SettingtoEdit.ServiceType == ServiceTypes.BRIDGE) { serviceTypeString = "RevIntegrator for Imaging"; }
                if (SettingtoEdit.ServiceType == ServiceTypes.DEVICE) { serviceTypeString = "RevIntegrator"; }

                // For example, DEVICE gives "RevIntegrator (<environment name>)". A service type
                // other than BRIDGE or DEVICE leaves the prefix empty.
                SettingtoEdit.Name = string.Format("{0} ({1})", serviceTypeString, environmentType);
            }
        }

        private void TestConnection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Setting Handled stops the query from routing further, so this handler alone decides
            // whether the command is available.
            e.CanExecute = (_numberofErrors == 0);
            e.Handled = true;
        }

        /// <summary>
        /// GetServerTime receives only SharedConfigSettings, not the edited setting. Adding the
        /// setting first puts it where that object can reach it. Window_Closing removes a new setting
        /// again if the operator answers No.
        /// </summary>
        private void TestConnection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Add the new setting in case the operator doesn't click save - then remove it later.
            AddNewSettingToCollection();

            TestConnectionWorker();
        }

        private void SaveandClose_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string msg = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            // Same rule as Test Connection: the command is available only while no validation
            // errors are counted.
            e.CanExecute = (_numberofErrors == 0);
            e.Handled = true;
        }

        private void SaveandClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string msg = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            // Close leads to Window_Closing, where the save prompt is shown; nothing is added to
            // the manager here.
            Close();
        }

        #endregion

        #region Private Methods

        private void AddNewSettingToCollection()
        {
            string msg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            // Without a manager there is no collection to add to, so the call is skipped.
            if (_ussManager != null)
            {
                _ussManager.AddUserServiceSetting(SettingtoEdit);
            }
        }

        private void RemoveSettingFromCollection()
        {
            string msg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            if (_ussManager != null)
            {
                _ussManager.RemoveUserServiceSetting(SettingtoEdit);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the dialog blocks until the helper returns. If
        /// the server time is null or empty, or the call throws, TestingStatusType stays NOTTESTED.
        /// Service types other than BRIDGE and DEVICE are never tested.
        /// </summary>
        private void TestConnectionWorker()
        {
            string msg = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            try
            {
                // Reset first, so a retest that fails or returns nothing does not leave an earlier
                // TESTED status in place.
                _settingToEdit.TestingStatusType = TestingStatusTypes.NOTTESTED;

                if (_settingToEdit.ServiceType == ServiceTypes.BRIDGE)
                {
                    string serverTime = BridgeServiceHelper.GetServerTime(SharedConfigSettings);

                    if (!string.IsNullOrEmpty(serverTime))
                    {
                        _settingToEdit.TestingStatusType = TestingStatusTypes.TESTED;
                        _settingToEdit.ValidationMessage = string.Empty;
                        _settingToEdit.ValidationStatusType = ValidationStatusTypes.VALID;

                        // The same text, including the returned server time, goes to the log and
                        // to the dialog.
                        msg = string.Format("Success: RevIntegrator for Imaging (Bridge) credentials are valid.  Server Time: {0}.", serverTime);
                        _Logger.Info(msg);

                        MessageBox.Show(msg, "Test Connection", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }

                // ServiceType does not change between the two checks, so at most one of the two
                // branches runs.
                if (_settingToEdit.ServiceType == ServiceTypes.DEVICE)
                {
                    string serverTime = DeviceServiceHelper.GetServerTime(SharedConfigSettings);

                    if (!string.IsNullOrEmpty(serverTime))
                    {
                        _settingToEdit.TestingStatusType = TestingStatusTypes.TESTED;
                        _settingToEdit.ValidationMessage = string.Empty;
                        _settingToEdit.ValidationStatusType = ValidationStatusTypes.VALID;

                        msg = string.Format("Success: RevIntegrator (Device) credentials are valid.  Server Time: {0}.", serverTime);
                        _Logger.Info(msg);

                        MessageBox.Show(msg, "Test Connection", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception's source and message reach the error log, and the user sees
                // only the message.
                msg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(msg);

                MessageBox.Show(string.Format("Test Connection Error: {0}", ex.Message), "Test Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Private - Event handlers

        private void Window_Error(object sender, ValidationErrorEventArgs e)
        {
            string msg = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            // Keeps ValidationErrors in step with the errors WPF reports, while also adjusting the
            // shared count.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                ValidationErrors.Add(e.Error);
                _numberofErrors++;
            }
            else
            {
                ValidationErrors.Remove(e.Error);
                _numberofErrors--;
            }

            // This handler switches the buttons on once the count reaches zero and never switches
            // them off.
            if (_numberofErrors == 0)
            {
                btnTestConnection.IsEnabled = true;
                btnSaveandClose.IsEnabled = true;
            }
        }
        /// <summary>
        /// Because Save and Close only calls Close, the save decision for a closing window is made
        /// here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            string msg = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            //The window final thing that happens is the closing. Indicating if the operator has changed while pressing a save button is the only detection to whether
            //they want to save or not. When here, if there is a value to the setting (therefore populated from the main configuration window) then ask if they would like to save.

            if (SettingtoEdit != null)
            {
                // YesNo has no Cancel choice. Yes adds the setting, and No removes a new one, which
                // undoes an add made by Test Connection.
                MessageBoxResult messageBoxResult = MessageBox.Show("Would you like to save this new setting?", "Confirm Save", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    AddNewSettingToCollection();
                }
                // _isNewSetting guards the removal, so answering No never removes a setting that
                // was in the manager when the dialog opened.
                if (messageBoxResult == MessageBoxResult.No && _isNewSetting)
                {
                    RemoveSettingFromCollection();
                }
            }
        }

        #endregion
    }
}
