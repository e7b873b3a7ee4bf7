/*
 * Launches Optos viewing for the patient found in a token search, acting as an application
 * extension driven through the base class's lifecycle methods. The constructor loads the
 * Production settings through a ConfigManager. CanExecute stores the shared settings and the token
 * response, decides whether a launch is possible and keeps that answer in _canExecute. Execute
 * reads the flag and, when it is set, opens the Advance URL with the patient id appended, then
 * starts the Review program with the patient id as an argument. Each step reports through
 * OnExtensionStatusChanged and log4net, and CanExecute must run before Execute.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.Bridge.Extensions.OptosExtension.Configs;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;

namespace RENVAREX.Bridge.Extensions.OptosExtension
{
    /// <summary>
    /// Provides basis Launch a program / file with patient identifier support.  
    /// </summary>
    public class LaunchReview : TokenAppExtensionBase
    {
        /// <summary>
        /// Production settings picked in InitializeLocalObjects; every later method reads the
        /// feature switches from here.
        /// </summary>
        private ConfigSettings _extConfigSettings;
        private SharedConfigSettings _sharedConfigSettings;
        /// <summary>
        /// Built in CanExecute with the selected user's name and password from the shared settings.
        /// </summary>
        private bridgeClient _bridgeSvcClient;
        /// <summary>
        /// Stored by CanExecute only when the message carries a positive patient id; both launch
        /// methods read patientId from it.
        /// </summary>
        private searchTokenResponse _tokenResponseMsg;
        /// <summary>
        /// Result of the last CanExecute call. It stays as set until the next call, and while it is
        /// false Execute only reports an error.
        /// </summary>
        private bool _canExecute;
        /// <summary>
        /// Selects which settings ConfigManager prepares and which entry is read back; it is not
        /// reassigned in this class.
        /// </summary>
        private SettingTypes _currentSettingType = SettingTypes.Production;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(LaunchReview).Name);

        #region Constructors...

        public LaunchReview()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            // Runs during construction, so _extConfigSettings is set before any lifecycle method
            // is called.
            InitializeLocalObjects();
        }

        private void InitializeLocalObjects()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            // Extension info is looked up from this object, and the ConfigManager built from it is
            // kept in the ConfigManager property, which Configure passes to the dialog.
            AppExtInfoType appInfo = new AppExtInfo().GetAppExtInfoByObject(this);
            ConfigManager = new ConfigManager(appInfo);

            // Prepare for editing now....
            ConfigManager.PrepareForEdit(_currentSettingType);
            // First throws when there is no setting of the current type, and the cast throws if
            // that entry is not this extension's ConfigSettings; either way construction fails.
            _extConfigSettings = (ConfigSettings)ConfigManager.Settings.Where(p => p.SettingType == _currentSettingType).First();
        }


        #endregion

        #region IAppExtension Members...

        /// <summary>
        /// Implements the IAppExtension.IsConfigured method.
        /// </summary>
        /// <returns></returns>
        #region IsConfigured...
        public override bool IsConfigured()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called and IsConfigured equals {_extConfigSettings.IsConfigComplete}.";
            _Logger.Info(logMsg);

            // Ready is reported whatever the answer, even when the settings are incomplete.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Ready, logMsg));

            // Return the configuration result....
            return _extConfigSettings.IsConfigComplete;
        }
        #endregion

        /// <summary>
        /// Implements the IAppExtension.Configure method.
        /// </summary>
        #region Configure...
        public override void Configure()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            // Configuring is reported before the dialog is shown.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Configuring, "Configure this AppExtension"));

            // The dialog works on the same ConfigManager held by this extension.
            DisplayConfigHelper displayConfigHelper = new DisplayConfigHelper(ConfigManager);
            displayConfigHelper.DisplayConfigurationDialog();

            return;
        }
        #endregion

        /// <summary>
        /// Implements the IAppExtension.CanExecute method.
        /// </summary>
        /// <param name="sharedConfigSettings">The configurations settings to return to the appExt classes.</param>
        /// <param name="tokenResponseMessage">The searchTokenResponse object is a 'Property Bag' of what has matched.</param>
        /// <param name="context">The AppExtRuntimeContext class.</param>
        /// <returns></returns>
        #region CanExecute...
        public override bool CanExecute(SharedConfigSettings sharedConfigSettings, searchTokenResponse tokenResponseMessage = null, AppExtRuntimeContext context = null)
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            try
            {
                // Assign the new values to the local class objects for future reference....
                _sharedConfigSettings = sharedConfigSettings;

                // A null message or a patient id of zero or below ends the check at once with an
                // Error status. A token response kept from an earlier call is not cleared.
                if (tokenResponseMessage != null && tokenResponseMessage.patientId > 0)
                {
                    _tokenResponseMsg = tokenResponseMessage;
                }
                else
                {
                    _canExecute = false;
                    logMsg = "The Token Response message is null or does NOT contain a valid patient id.";
                    _Logger.Info(logMsg);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMsg));
                    return _canExecute;
                }

                _Logger.Info("Checking prereqs.");

                // Optos Advance can NOT launch unless properly configured.
                if (_extConfigSettings != null && _extConfigSettings.EnableAdvance && !string.IsNullOrEmpty(_extConfigSettings.AdvanceBaseUrl))
                {
                    logMsg = $"OptosAdvance is enabled and with URL: {_extConfigSettings.AdvanceBaseUrl}.";
                    _Logger.Info(logMsg);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Done, logMsg));
                    // The flag is set before the client is built; if reading the user settings
                    // below throws, the catch resets it to false.
                    _canExecute = true;

                    // Optos Advance needs the Bridge Service Credentials from the user...
                    UserServiceSetting settings = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                    ServiceEnvironment bridgeDestinationEnvironment = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.ServiceEnvironmentMapping;

                    _bridgeSvcClient = new bridgeClient(bridgeDestinationEnvironment.EndPointName);
                    _bridgeSvcClient.ClientCredentials.UserName.UserName = settings.Username;
                    _bridgeSvcClient.ClientCredentials.UserName.Password = settings.Password;

                    return _canExecute;
                }
                else
                {
                    // Review can be launched since it's configured correctly....
                    if (_extConfigSettings != null && _extConfigSettings.EnableReview)
                    {
                        // Review needs its program file to exist on disk at this moment, while
                        // Advance needs only a non-empty URL.
                        if (File.Exists(_extConfigSettings.ReviewFullFilename))
                        {
                            logMsg = $"Review is enabled and the file {_extConfigSettings.ReviewFullFilename} exists.";
                            _Logger.Info(logMsg);
                            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Done, logMsg));
                            _canExecute = true;

                            // Review needs the Bridge Service Credentials from the user...
                            UserServiceSetting settingsR = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                            ServiceEnvironment bridgeDestinationEnvironmentR = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.ServiceEnvironmentMapping;

                            _bridgeSvcClient = new bridgeClient(bridgeDestinationEnvironmentR.EndPointName);
                            _bridgeSvcClient.ClientCredentials.UserName.UserName = settingsR.Username;
                            _bridgeSvcClient.ClientCredentials.UserName.Password = settingsR.Password;
                        }
                        else
                        {
                            logMsg = $"Review is enabled but the file {_extConfigSettings.ReviewFullFilename} does NOT exist.  Correct the configuration setting and try again.";
                            _Logger.Info(logMsg);
                            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMsg));
                            _canExecute = false;
                        }
                    }
                    else
                    {
                        // Reached when the settings are null, or when Advance has no usable URL
                        // and Review is off.
                        logMsg = "The Configuration Settings are null, and EnableReview is false";
                        _Logger.Info(logMsg);
                        OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMsg));
                        _canExecute = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the checks or while building the client is logged and reported,
                // and the method then returns false.
                logMsg = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(logMsg);
                _canExecute = false;
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMsg));
            }

            // Returns the value set by the Review branch or by the catch.
            return _canExecute;
        }
        #endregion

        /// <summary>
        /// Implements the IAppExtension.Initialize method.
        /// </summary>
        #region Initialize...
        public override void Initialize()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);


            // Reports Initialized without preparing anything, since the setup already happened in
            // the constructor.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Initialized, "Initialize complete"));
            return;
        }
        #endregion

        /// <summary>
        /// Implements the IAppExtension.Execute method.
        /// </summary>
        #region Execute...
        public override void Execute()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            try
            {
                // Uses the flag from the last CanExecute call instead of checking the settings
                // again.
                if (_canExecute)
                {
                    // Advance starts before Review, and both can start in one call. If Advance
                    // throws, Review is skipped and the catch reports an Error.
                    CheckandLaunchAdvance();
                    CheckandLaunchReview();
                    // Executing is reported only after both launch steps return.
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Executing, logMsg));
                }
                else
                {
                    logMsg = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(logMsg);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMsg));                    
                }
            }
            catch (Exception ex)
            {
                logMsg = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(logMsg);
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMsg));
            }
        }

        private void CheckandLaunchAdvance()
        {
            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            // Requires both the flag and the Advance switch; the URL is not checked again here.
            if (_canExecute && _extConfigSettings.EnableAdvance)
            {
                // The id is appended directly, with no separator added. A base ending in '/' with
                // patient id 42 gives that base followed by 42, so any separator must be part of
                // AdvanceBaseUrl.
                string filename = $"{_extConfigSettings.AdvanceBaseUrl}{_tokenResponseMsg.patientId}";

                logMsg = $"Starting up a new process using the full Optos Advance URL: {filename}";
                _Logger.Info(logMsg);

                // Nothing waits on or checks the started process.
                Process.Start(filename);
            }
        }

        private void CheckandLaunchReview()
        {
            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

            // The Review file is not checked for existence here; CanExecute tested it only on its
            // Review path.
            if (_canExecute && _extConfigSettings.EnableReview)
            {
                // We will need the arguments set if we need to export the patient demographics....
                string arguments = string.Empty;

                ProcessStartInfo startInfo;
                Process exportProcess;

                _Logger.Info("Creating new process...");
                // Create a new Process to export the patient demographics when review is enabled.....
                exportProcess = new Process();
                startInfo = new ProcessStartInfo();

                startInfo.FileName = _extConfigSettings.ReviewFullFilename;
                // The working directory is the program's own folder, so the program's relative
                // paths resolve there.
                startInfo.WorkingDirectory = Path.GetDirectoryName(_extConfigSettings.ReviewFullFilename);

                logMsg = $"Review is enabled and {_extConfigSettings.ReviewFullFilename} exists.";
                _Logger.Info(logMsg);

                // For example, patient id 42 gives the arguments -sp "42", with the id in quotes.
                arguments = $"-sp \"{_tokenResponseMsg.patientId}\"";

                startInfo.Arguments = arguments;
                // UseShellExecute keeps the ProcessStartInfo default, as this log line records.
                logMsg = $"The UseShellExecute property has NOT been set";
                _Logger.Info(logMsg);

                exportProcess.StartInfo = startInfo;
                // Starts without waiting, and the Process object is not kept after this method
                // returns.
                exportProcess.Start();
            }
        }

        #endregion


        /// <summary>
        /// Implements the IAppExtension.Cleanup method.
        /// </summary>
        #region Cleanup...
        public override void Cleanup()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Error(logMsg);

            // Only reports CleanUp status; no fields are reset, so _canExecute and the stored
            // token stay as they were.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.CleanUp, "Cleanup complete"));
        }
        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Set in InitializeLocalObjects and handed to DisplayConfigHelper by Configure.
        /// </summary>
        public override ConfigManager ConfigManager
        {
            get;
            set;
        }

        #endregion
    }
}
