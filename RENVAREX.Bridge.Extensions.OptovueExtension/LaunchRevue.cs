/*
 * Starts an external export executable with a patient's demographics as command-line arguments, as
 * one extension in a host lifecycle. The constructor loads this extension's ConfigSettings through
 * a ConfigManager. CanExecute then receives the shared settings and the token search result,
 * checks that export is enabled and that the configured executable exists, and stores the outcome
 * in _canExecute. Execute acts only when that flag is set: it looks up the patient, and the
 * encounter when the token names one, through BridgeServiceHelper, formats the arguments and
 * starts the process. Progress and failures go to OnExtensionStatusChanged and the logger instead
 * of being thrown to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;

using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.Bridge.Extensions.OptovueExtension.Configs;

namespace RENVAREX.Bridge.Extensions.OptovueExtension
{
    public class LaunchRevue : TokenAppExtensionBase
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(LaunchRevue).Name);
        /// <summary>
        /// Settings of the ExtensionApplication type, picked from ConfigManager in the constructor
        /// and read by CanExecute and Execute.
        /// </summary>
        private ConfigSettings _extConfigSettings;
        private SharedConfigSettings _sharedConfigSettings;
        private bridgeClient _bridgeSvcClient;
        /// <summary>
        /// Token search result injected by CanExecute; Execute reads the patient and encounter ids
        /// from it, so Execute depends on CanExecute having run first.
        /// </summary>
        private searchTokenResponse _tokenResponseMsg;
        private PatientResponseMessage _patientResponseMsg;
        private EncounterResponseMessage _encounterResponseMsg;
        /// <summary>
        /// Set only by CanExecute and checked by Execute; it starts false, so Execute refuses to
        /// run until some CanExecute call has succeeded.
        /// </summary>
        private bool _canExecute;
        private SettingTypes _currentSettingType = SettingTypes.ExtensionApplication; 

        public override ConfigManager ConfigManager { get; set; } // Mandatory to be present

        public LaunchRevue() 
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            InitializeLocalObjects();
        }

        #region private methods
        private void InitializeLocalObjects()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Builds the extension info from this instance and loads its configuration;
            // PrepareForEdit is called before Settings is read.
            AppExtInfoType appExtInfo = new AppExtInfo().GetAppExtInfoByObject<LaunchRevue>(this);
            ConfigManager = new ConfigManager(appExtInfo);
            ConfigManager.PrepareForEdit(_currentSettingType);
            // First throws when no setting of the ExtensionApplication type exists, and the cast
            // throws when that setting is not a ConfigSettings; either failure escapes the
            // constructor.
            _extConfigSettings = (ConfigSettings)ConfigManager.Settings.Where(p => p.SettingType == _currentSettingType).First();
        }
        #endregion

        #region IAppExtension methods
        public override bool IsConfigured()
        {
            string message = string.Format("Method {0}.{1} called and IsConfigured equals {2}.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, _extConfigSettings.IsConfigComplete);
            _Logger.Info(message);

            // Raises a Configuring status on every call, whether or not configuration is complete.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Configuring, message));
            return _extConfigSettings.IsConfigComplete;
        }

        public override void Configure()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Configuring, "Configuring this extension."));
            DisplayConfigHelper displayConfigHelper = new DisplayConfigHelper(ConfigManager);
            // Shows the configuration dialog over this extension's ConfigManager.
            displayConfigHelper.DisplayConfigurationDialog();
        }

        public override bool CanExecute(SharedConfigSettings sharedConfigSettings, searchTokenResponse tokenResponseMessage, AppExtRuntimeContext context)  // called after login and before Execute(), return true to indicate ready to execute 
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            try
            {
                // The injected references are stored before anything else, so Execute still has
                // them even if a later step here fails.
                _sharedConfigSettings = sharedConfigSettings;
                _tokenResponseMsg = tokenResponseMessage;
                _Logger.Info("Dependent object references injected.");

                UserServiceSetting userSvcSetting = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                ServiceEnvironment svcEnvironment = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.ServiceEnvironmentMapping;
                // The endpoint name and credentials come from the selected bridge service setting;
                // a null selection throws here and lands in the catch below.
                _bridgeSvcClient = new bridgeClient(svcEnvironment.EndPointName);
                _bridgeSvcClient.ClientCredentials.UserName.UserName = userSvcSetting.Username;
                _bridgeSvcClient.ClientCredentials.UserName.Password = userSvcSetting.Password;

                _Logger.Info("Checking prereqs.");
                // Example: with export enabled and a path of C:\Apps\tool.exe, this gate passes
                // and the existence check follows; with export disabled or an empty path, the
                // method returns false with an Error status and does not touch the disk.
                if (_extConfigSettings != null && _sharedConfigSettings != null && _extConfigSettings.ExportPatientDemographics && !string.IsNullOrEmpty(_extConfigSettings.ExportFullFilename))
                {
                    _Logger.Info("Export Patient Demographics enabled and checking for Exe: " + _extConfigSettings.ExportFullFilename);
                    // Existence is checked on disk here, so a path that passed configuration
                    // validation but was removed since yields false with an Error status.
                    if (!string.IsNullOrEmpty(_extConfigSettings.ExportFullFilename) && File.Exists(_extConfigSettings.ExportFullFilename))
                    {
                        message = "CanExecute returning true.";
                        _Logger.Info(message);
                        _canExecute = true;
                        OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Configured, message));
                        return _canExecute;
                    }
                    else
                    {
                        message = string.Format("Export Patient Demographics enabled, but the Exe {0} does not exist.", _extConfigSettings.ExportFullFilename);
                        _Logger.Error(message);
                        _canExecute = false;
                        OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
                        return _canExecute;
                    }
                }
                else
                {
                    message = "CanExecute returning false.";
                    _Logger.Info(message);
                    _canExecute = false;
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
                    return _canExecute;
                }
            }
            catch (Exception ex)
            {
                message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);

                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
            }

            // Reached only from the catch, so it returns whatever _canExecute held before the
            // exception: false on a first call, or the result of an earlier successful call.
            return _canExecute;
        }

        public override void Initialize()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Only reports Loaded; no other setup happens here.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Loaded, message));
        }

        public override void Execute() // after Initialize(), do the main work here
        {
            string cmdArgs = string.Empty;
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            try
            {
                // This flag is the only gate; when it is false the method reports Error and
                // returns without contacting the bridge service.
                if (_canExecute)
                {
                    _Logger.Info("Creating new process...");
                    Process process = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    // The path is checked again because the file can disappear between CanExecute
                    // and Execute; the working directory is set to the executable's own folder.
                    if (!string.IsNullOrEmpty(_extConfigSettings.ExportFullFilename) && File.Exists(_extConfigSettings.ExportFullFilename))
                    {
                        _Logger.Info(string.Format("Export Patient Demographics is {0}", _extConfigSettings.ExportFullFilename));
                        startInfo.FileName = _extConfigSettings.ExportFullFilename;
                        startInfo.WorkingDirectory = Path.GetDirectoryName(_extConfigSettings.ExportFullFilename);
                    }
                    else
                    {
                        message = string.Format("Export Patient Demographics command is: {0}, but this file does NOT exist.", _extConfigSettings.ExportFullFilename);
                        _Logger.Error(message);
                        // Thrown into the catch below, which turns it into an Error status, so no
                        // process is started.
                        throw new ArgumentException(message);
                    }

                    //Revue format for patient demographics: "iD" "Last Name" "First Name" "Middle Name" "M/F" "DOB" "Eye" "ScanDate" "0" |"1"
                    _patientResponseMsg = BridgeServiceHelper.SearchPatientbyPatiendId(_sharedConfigSettings, _tokenResponseMsg.patientId);
                    if (_patientResponseMsg != null)
                    {
                        message = string.Format("Writing out patient demographics for patient Id: {0}.", _patientResponseMsg.patientId);
                        _Logger.Info(message);
                        // An encounter id counts only when it is flagged as specified and is
                        // positive; otherwise the scan date falls back to today.
                        if (_tokenResponseMsg.encounterIdSpecified && _tokenResponseMsg.encounterId > 0)
                        {
                            _encounterResponseMsg = BridgeServiceHelper.SearchEncounterbyId(_sharedConfigSettings, _tokenResponseMsg.encounterId);
                            if (_encounterResponseMsg != null)
                            {
                                // Gives eight quoted fields and then a bare 1. Example: id 1234,
                                // last name X, first name Y, no middle name and gender female give
                                // "1234" "X" "Y" "n/a" "f", followed by the quoted birth date,
                                // "Other\Combined" and the encounter start date, each date as
                                // MM/dd/yyyy.
                                cmdArgs = String.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\" 1",
                                _patientResponseMsg.patientId,
                                SanitizeArgument(_patientResponseMsg.lastName),
                                SanitizeArgument(_patientResponseMsg.firstName),
                                SanitizeArgument(DecodeMiddlename(_patientResponseMsg.middleName)),
                                DecodeGender(_patientResponseMsg.gender),
                                DecodeDate(_patientResponseMsg.dob),
                                "Other\\Combined",
                                DecodeDate(_encounterResponseMsg.startDate.ToString()));
                            }
                            else
                            {
                                message = string.Format("Execute exception: An encounter with encounter id #: {0} could not be found.", _tokenResponseMsg.encounterId);
                                _Logger.Error(message);
                                // A missing encounter aborts the launch through the catch; the
                                // patient-only branch is not used as a fallback.
                                throw new ArgumentException(message);
                            }
                        }
                        else
                        {
                            // DateTime.Today.ToString() is parsed back by DecodeDate under the
                            // same current culture, so today's date comes out as MM/dd/yyyy.
                            cmdArgs = String.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\" \"{6}\" \"{7}\" 1",
                                _patientResponseMsg.patientId,
                                SanitizeArgument(_patientResponseMsg.lastName),
                                SanitizeArgument(_patientResponseMsg.firstName),
                                SanitizeArgument(DecodeMiddlename(_patientResponseMsg.middleName)),
                                DecodeGender(_patientResponseMsg.gender),
                                DecodeDate(_patientResponseMsg.dob),
                                "Other\\Combined",
                                DecodeDate(DateTime.Today.ToString()));
                        }
                        startInfo.Arguments = cmdArgs;
                        process.StartInfo = startInfo;
                        // Start returns without waiting for the process to exit, and Complete is
                        // reported right away, carrying the patient message from above.
                        process.Start();
                        OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Complete, message));
                    }
                    else
                    {
                        message = string.Format("Execute exception: A patient with patient id #: {0} could not be found.", _tokenResponseMsg.patientId);
                        _Logger.Error(message);
                        // A missing patient reports Error without throwing, so the catch is not
                        // involved.
                        OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
                    }
                }
                else
                {
                    message = "CanExecute is set to false and the CanExecute method should be called before Execute.";
                    _Logger.Error(message);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
                }

            }
            catch (Exception ex)
            {
                // Every failure, including the ArgumentExceptions above and service errors, ends
                // here as a logged Error status; nothing propagates to the host.
                message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);

                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
            }
        }

        public override void Cleanup() // last method to execute, usually performance resource release work is done here
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Only reports Closed; nothing is released here.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Closed, message));
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Matching is exact and case-sensitive: "male" gives m, "female" gives f, and any other
        /// value, including "Male" or null, gives an empty field.
        /// </summary>
        private string DecodeGender(string originalGender)
        {
            string returnGenderformat = string.Empty;
            if ("male".Equals(originalGender)) returnGenderformat = "m";
            if ("female".Equals(originalGender)) returnGenderformat = "f";
            return returnGenderformat;
        }

        /// <summary>
        /// A null or empty value becomes n/a, so the middle-name argument is never an empty quoted
        /// field.
        /// </summary>
        private string DecodeMiddlename(string originalMiddlename)
        {
            string returnMiddlename = string.Empty;
            if (!string.IsNullOrEmpty(originalMiddlename))
            {
                returnMiddlename = originalMiddlename;
            }
            else
            {
                returnMiddlename = "n/a";
            }
            return returnMiddlename;
        }

        /// <summary>
        /// Double quotes are removed so that a value cannot close its quoted field early. Trailing
        /// backslashes are trimmed because a backslash just before the closing quote would escape
        /// it under Windows argument parsing. Example: a"b\ becomes ab. Null or empty is returned
        /// as is, and String.Format renders null as empty.
        /// </summary>
        private string SanitizeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("\"", string.Empty).TrimEnd('\\');
        }
                                    
        private string DecodeDate(string originalDate)
        {
            // Formatted with the invariant culture, so the "/" is a literal slash.
            string newDateFormat = "MM/dd/yyyy";
            // TryParse uses the current culture, so the input must be in a form that culture
            // reads; an unparseable value yields an empty string instead of an exception.
            if (DateTime.TryParse(originalDate, out DateTime dt))
            {
                return dt.ToString(newDateFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        private void WriteINISetting()
        {
            string message;
            message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // A missing file is logged and reported as an Error status; no exception is thrown.
            if (File.Exists(_extConfigSettings.INIFilename))
            {
                ClassicINIFiles ini = new ClassicINIFiles(_extConfigSettings.INIFilename);
                ini.Write("EMRParamPass", "1", "System Parameters");
                message = string.Format("New EMRParamPass setting was added to {0}", _extConfigSettings.INIFilename);
                _Logger.Info(message);
            }
            else
            {
                message = string.Format("The INI file {0} does not exist.", _extConfigSettings.INIFilename);
                _Logger.Error(message);
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
            }
        }

        #endregion
    }
}
