/*
 * Lets a host application launch an external viewer program for the patient in a token response,
 * as a token app extension. The constructor loads this extension's configuration through a
 * ConfigManager. IsConfigured and Configure report and edit that configuration. CanExecute stores
 * the shared settings and token response, builds a service client, and decides whether a primary
 * or alternate launch command exists on disk. Execute then builds command-line arguments and
 * starts the program. CanExecute must run before Execute, because it sets the flag and token that
 * Execute reads. Each step raises a status event through the base class.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Reflection;

using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.Bridge.Extensions.ForumExtension.Configs;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

using log4net;

namespace RENVAREX.Bridge.Extensions.ForumExtension
{
    public class LaunchForumViewer : TokenAppExtensionBase
    {
        /// <summary>
        /// Logger named by the simple class name, so log entries carry "LaunchForumViewer" rather
        /// than the full namespace.
        /// </summary>
        private static readonly ILog _Logger = 
            LogManager.GetLogger(typeof(LaunchForumViewer).Name);

        /// <summary>
        /// Set once in the constructor. Holds the two launch command paths and the optional viewer
        /// credentials that CanExecute and Execute read.
        /// </summary>
        private ConfigSettings _extConfigSettings;
        private SharedConfigSettings _sharedConfigSettings;
        private bridgeClient _bridgeSvcClient = null;
        /// <summary>
        /// Saved by CanExecute so Execute can read patientId from it later; it stays null until
        /// then.
        /// </summary>
        private searchTokenResponse _tokenResponseMsg = null;
        /// <summary>
        /// Gate for Execute. It starts false and becomes true only when CanExecute finds one of the
        /// two launch command files.
        /// </summary>
        private bool _canExecute;

        public override ConfigManager ConfigManager { get; set; }
        /// <summary>
        /// Chooses which settings entry PrepareForEdit prepares and which entry the constructor
        /// picks out of ConfigManager.Settings.
        /// </summary>
        private SettingTypes _currentSettingType = SettingTypes.Configuration;

        public LaunchForumViewer()
        {

            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);

            InitializeLocalObjects();
        }

        private void InitializeLocalObjects()
        {
            string methodResults = string.Format("Method {0}.{1} called.",
               MethodInfo.GetCurrentMethod().ReflectedType.Name,
               MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);

            // The extension info is looked up from this instance. The ConfigManager built from it
            // is the same one that Configure later hands to the dialog.
            AppExtInfoType curExtInfo = new AppExtInfo().GetAppExtInfoByObject<LaunchForumViewer>(this);
            this.ConfigManager = new ConfigManager(curExtInfo);
            // Must run before Settings is queried below, because it prepares the settings of the
            // current type.
            this.ConfigManager.PrepareForEdit(_currentSettingType);

            // First throws if no setting of the current type exists, and the cast throws if that
            // entry is not a ConfigSettings. Either exception escapes the constructor.
            _extConfigSettings = (ConfigSettings)this.ConfigManager.Settings
               .Where(p => p.SettingType == _currentSettingType).First();
        }

        /// <summary>
        /// Has no side effects on the configuration. It raises IS_CONFIGURED with the completeness
        /// value in the message and returns IsConfigComplete as it stands.
        /// </summary>
        public override bool IsConfigured()
        {

            string methodResults = string.Format("Method {0}.{1} called and IsConfigured equals {2}.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name,
                _extConfigSettings.IsConfigComplete);
            _Logger.Info(methodResults);
            base.OnExtensionStatusChanged(
                new StatusChangedEventArgs(
                    StatusChangedEventArgs.eStatus.IS_CONFIGURED,
                    methodResults));

            return _extConfigSettings.IsConfigComplete;
        }

        public override void Configure()
        {
            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);

            base.OnExtensionStatusChanged(
                           new StatusChangedEventArgs(
                               StatusChangedEventArgs.eStatus.CONFIGURING,
                               "Configuring this extension."));

            // The dialog edits settings through the ConfigManager created in the constructor.
            DisplayConfigHelper displayHelper = new DisplayConfigHelper(this.ConfigManager);
            displayHelper.DisplayConfigurationDialog();
        }

        public override bool CanExecute(SharedConfigSettings sharedConfigSettings,
            searchTokenResponse tokenResponseMessage, AppExtRuntimeContext context)
        {
            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);

            try
            {
                _sharedConfigSettings = sharedConfigSettings;

                UserServiceSetting userSettings = _sharedConfigSettings
                                .UserServiceSettingsManager
                                .SelectedBridgeServiceSetting;

                ServiceEnvironment serviceEnviormentSettings = _sharedConfigSettings
                                .UserServiceSettingsManager
                                .SelectedBridgeServiceSetting
                                .ServiceEnvironmentMapping;

                // The endpoint name and the username/password all come from the user's selected
                // bridge service setting. If any link in that chain is null, the exception lands
                // in the catch below and CanExecute returns false.
                _bridgeSvcClient = new bridgeClient(serviceEnviormentSettings.EndPointName);
                _bridgeSvcClient.ClientCredentials.UserName.UserName = userSettings.Username;
                _bridgeSvcClient.ClientCredentials.UserName.Password = userSettings.Password;

                _tokenResponseMsg = tokenResponseMessage;

                if (_extConfigSettings != null && _sharedConfigSettings != null)
                {

                    _Logger.Info("Check to see if " + _extConfigSettings.LaunchForumCommand + " exists.");
                    
                    // The primary command wins. The alternate path is only checked when the
                    // primary file is missing.
                    if (File.Exists(_extConfigSettings.LaunchForumCommand))
                    {
                        _canExecute = true;
                        base.OnExtensionStatusChanged(
                               new StatusChangedEventArgs(
                                   StatusChangedEventArgs.eStatus.CAN_EXECUTE,
                                   "Primary Forum launch command exists."));
                        return _canExecute;
                    }
                    else
                    {
                        _Logger.Info(string.Format("{0} does not exist, looking for alternate command.",
                            _extConfigSettings.LaunchForumCommand));

                        _Logger.Info("Check to see if " + _extConfigSettings.AlternateLaunchForumCommand + " exists.");

                        if (File.Exists(_extConfigSettings.AlternateLaunchForumCommand))
                        {
                            _canExecute = true;

                            methodResults = string.Format("Alternate Forum launch command exists and CanExecute is returning {0}",
                                _canExecute);
                            _Logger.Info(methodResults);

                            base.OnExtensionStatusChanged(
                                   new StatusChangedEventArgs(
                                       StatusChangedEventArgs.eStatus.CAN_EXECUTE,
                                       methodResults));
                            return _canExecute;
                        }
                        else
                        {
                            // This branch does not return here. It falls through to the final
                            // return, which then yields the false just assigned.
                            methodResults = string.Format("CanExecute exception: The files: {0} and {1} does not exist.  Was Forum installed?",
                                _extConfigSettings.LaunchForumCommand,
                                _extConfigSettings.AlternateLaunchForumCommand);

                            _Logger.Error(methodResults);
                            _canExecute = false;

                            base.OnExtensionStatusChanged(
                                new StatusChangedEventArgs(
                                    StatusChangedEventArgs.eStatus.ERROR,
                                    methodResults));
                        }
                    }
                }
                else
                {
                    methodResults = "CanExecute returning false.";
                    _Logger.Info(methodResults);
                    _canExecute = false;
                    base.OnExtensionStatusChanged(
                        new StatusChangedEventArgs(
                            StatusChangedEventArgs.eStatus.ERROR,
                            methodResults));
                    return _canExecute;
                }
            }
            catch (Exception ex)
            {
                methodResults = string.Format("{0}.{1} exception: {2}-{3}",
                         MethodInfo.GetCurrentMethod().ReflectedType.Name,
                         MethodInfo.GetCurrentMethod().Name,
                         ex.Source,
                         ex.Message);
                _Logger.Error(methodResults);
                _canExecute = false;

                base.OnExtensionStatusChanged(
                    new StatusChangedEventArgs(
                        StatusChangedEventArgs.eStatus.ERROR,
                        methodResults));
            }

            return _canExecute;
        }

        /// <summary>
        /// Only logs and raises INITIALIZED. No state is changed, so calling order relative to
        /// CanExecute does not matter for it.
        /// </summary>
        public override void Initialize()
        {

            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);

            _Logger.Info(methodResults);

            base.OnExtensionStatusChanged(
                new StatusChangedEventArgs(
                    StatusChangedEventArgs.eStatus.INITIALIZED,
                    methodResults));
        }

        public override void Execute()
        {
            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);

            try
            {
                // Only the flag from CanExecute is tested. The file checks below run again at
                // launch time, and the primary path is still preferred.
                if (_canExecute)
                {
                    _Logger.Info("Creating new process...");
                    Process forumProc = new Process();
                    ProcessStartInfo procStartInfo = new ProcessStartInfo();

                    if (File.Exists(_extConfigSettings.LaunchForumCommand))
                    {
                        _Logger.Info("LaunchForumCommand is " + _extConfigSettings.LaunchForumCommand);
                        procStartInfo.FileName = _extConfigSettings.LaunchForumCommand;
                    }
                    else if (File.Exists(_extConfigSettings.AlternateLaunchForumCommand))
                    {
                        _Logger.Info("AlternateLaunchForumCommand is " + _extConfigSettings.AlternateLaunchForumCommand);
                        procStartInfo.FileName = _extConfigSettings.AlternateLaunchForumCommand;
                    }

                    // If neither file exists at this point, FileName stays unset. Start then
                    // throws, and the catch block reports it as an ERROR status.
                    _Logger.Info("Attempting to launch Zeiss Forum.");

                    string args = string.Empty;
                    string loggedArgs = string.Empty;
                    // The patient id is escaped once here and reused in both the real and the
                    // logged argument strings.
                    string patientId = EscapeArgument(Convert.ToString(_tokenResponseMsg.patientId));

                    // Credentials are passed only when both username and password are non-empty.
                    // If either one is missing, only the patient arguments are sent.
                    if (!string.IsNullOrEmpty(_extConfigSettings.ForumUsername) &&
                        !string.IsNullOrEmpty(_extConfigSettings.ForumPassword))
                    {
                        args = string.Format("-username \"{0}\" -password \"{1}\" -patientId \"{2}\" -issuerOfPatientId \"IxbeRio\"",
                            EscapeArgument(_extConfigSettings.ForumUsername),
                            EscapeArgument(_extConfigSettings.ForumPassword),
                            patientId);
                        // Same format as args, but the password is replaced by asterisks, so the
                        // logged text never contains the real password.
                        loggedArgs = string.Format("-username \"{0}\" -password \"{1}\" -patientId \"{2}\" -issuerOfPatientId \"IxbeRio\"",
                            EscapeArgument(_extConfigSettings.ForumUsername),
                            "********",
                            patientId);
                    }
                    else
                    {
                        args = string.Format("-patientId \"{0}\" -issuerOfPatientId \"IxbeRio\"", patientId);
                        loggedArgs = args;
                    }

                    // Only args, never loggedArgs, reaches the process. loggedArgs is used just
                    // for the log line and the status message.
                    procStartInfo.Arguments = args;

                    methodResults = string.Format("The procStartInfo arguments are: {0}", loggedArgs);
                    _Logger.Info(methodResults);

                    forumProc.StartInfo = procStartInfo;
                    // Start does not wait for the program to exit. Execute returns as soon as the
                    // process has been launched.
                    forumProc.Start();

                    base.OnExtensionStatusChanged(
                          new StatusChangedEventArgs(
                              StatusChangedEventArgs.eStatus.EXECUTING,
                              methodResults));
                }
                else
                {
                    // Reached when Execute runs before a successful CanExecute. No process is
                    // created in that case.
                    methodResults = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(methodResults);
                    base.OnExtensionStatusChanged(
                          new StatusChangedEventArgs(
                              StatusChangedEventArgs.eStatus.ERROR,
                              methodResults));
                }
            }
            catch (Exception ex)
            {
                methodResults = string.Format("{0}.{1} exception: {2}-{3}",
                     MethodInfo.GetCurrentMethod().ReflectedType.Name,
                     MethodInfo.GetCurrentMethod().Name,
                     ex.Source,
                     ex.Message);
                _Logger.Error(methodResults);

                base.OnExtensionStatusChanged(
                    new StatusChangedEventArgs(
                        StatusChangedEventArgs.eStatus.ERROR,
                        methodResults));
            }
        }

        /// <summary>
        /// Escapes a value that will sit inside double quotes on a Windows command line, following
        /// the usual argv parsing rules. Null and empty values are returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Each quote, and any backslashes directly before it, is rewritten: the backslashes
            // are doubled and the quote becomes \". For example, a"b becomes a\"b, and a\"b
            // becomes a\\\"b, so the receiving program reads back the original characters.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they cannot escape the closing quote that the
            // caller's format string adds. For example, C:\dir\ becomes C:\dir\\, which is read
            // back as C:\dir\.
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        /// <summary>
        /// Only logs and raises COMPLETED.
        /// </summary>
        public override void Cleanup()
        {
            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);

            base.OnExtensionStatusChanged(
                    new StatusChangedEventArgs(
                        StatusChangedEventArgs.eStatus.COMPLETED,
                        methodResults));
        }

    }
}
