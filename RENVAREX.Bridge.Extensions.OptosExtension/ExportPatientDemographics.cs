/*
 * Launches an external program with one patient's demographics passed on its command line, as a
 * host-driven extension. The constructor loads the production settings. The host then calls
 * CanExecute, which stores the shared settings and token and decides from the patient id, the
 * export flag and whether the configured executable exists if Execute may run. Execute fetches the
 * patient by id, builds a caret-separated -sp argument from trimmed, cleaned name fields, a
 * decoded gender and a yyyyMMdd birth date, and starts the executable without waiting for it.
 * Progress and failures go to the log and to status events raised through the base class.
 */
using RENVAREX.Bridge.Extensions.OptosExtension.Configs;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RENVAREX.Bridge.Extensions.OptosExtension
{
    /// <summary>
    /// Execute reads the fields that CanExecute sets, so the two calls must run in that order on
    /// the same instance.
    /// </summary>
    public class ExportPatientDemographics : TokenAppExtensionBase
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ExportPatientDemographics).Name);

        private ConfigManager _configManager;
        private ConfigSettings _extConfigSettings;
        private SharedConfigSettings _sharedConfigSettings;
        private searchTokenResponse _tokenResponseMsg;
        private PatientResponseMessage _patientResponseMsg;
        /// <summary>
        /// Nothing in this class changes this value, so only the production settings entry is ever
        /// loaded.
        /// </summary>
        private SettingTypes _currentSettingType = SettingTypes.Prod;
        /// <summary>
        /// Carries CanExecute's verdict to Execute. It starts false, so Execute declines to run
        /// until a CanExecute call has set it true.
        /// </summary>
        private bool _canExecute;
        public override ConfigManager ConfigManager { get => _configManager; set => _configManager = value; }
        public ExportPatientDemographics()
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);

            this.InitializeLocalObjects();
        }
        private void InitializeLocalObjects()
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);

            // Settings is read only after PrepareForEdit. First throws InvalidOperationException
            // when no entry has the Prod type, the cast throws if the entry is another settings
            // type, and nothing here catches either, so construction fails.
            AppExtInfoType appExtInfoType = new AppExtInfo().GetAppExtInfoByObject(this);
            ConfigManager = new ConfigManager(appExtInfoType);
            ConfigManager.PrepareForEdit(_currentSettingType);
            _extConfigSettings = (Configs.ConfigSettings)ConfigManager.Settings.Where(p => p.SettingType == _currentSettingType).First();
        }

        public override bool IsConfigured()
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called and IsConfigured equals {_extConfigSettings.IsConfigComplete}";
            _Logger.Info(logMessage);
            base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Verbose, logMessage));

            return _extConfigSettings.IsConfigComplete;
        }

        public override void Configure()
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);
            base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Debug, logMessage));

            // The dialog edits through the same ConfigManager this instance loaded its settings
            // from.
            ExtensionControlLibrary.DisplayConfigHelper displayConfigHelper = new ExtensionControlLibrary.DisplayConfigHelper(ConfigManager);
            displayConfigHelper.DisplayConfigurationDialog();
        }

        public override bool CanExecute(SharedConfigSettings sharedConfigSettings, searchTokenResponse tokenResponseMessage, AppExtRuntimeContext context)
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);

            try
            {
                _sharedConfigSettings = sharedConfigSettings;
                // A missing token, or a patient id of zero or less, ends the check at once with
                // false, before the export settings are looked at.
                if (tokenResponseMessage != null && tokenResponseMessage.patientId > 0)
                {
                    _tokenResponseMsg = tokenResponseMessage;
                }
                else
                {
                    _canExecute = false;
                    _Logger.Info("The Token Response message is null or does NOT contain a valid patient id.");
                    return _canExecute;
                }

                if (_extConfigSettings != null && _extConfigSettings.ExportPatientDemographics) //means that the user requires this or they would NOT have enable the extension
                {
                    // The configured executable must exist on disk when CanExecute runs. A missing
                    // file is reported with an Error status and leaves Execute blocked.
                    if (System.IO.File.Exists(_extConfigSettings.ExportFullFilename))
                    {
                        logMessage = $"Export Patient Demographics is enabled and the file {_extConfigSettings.ExportFullFilename} exists.";
                        _Logger.Info(logMessage);
                        _canExecute = true;
                        base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Info, logMessage));
                    }
                    else
                    {
                        logMessage = $"Export Patient Demographics is enabled but the file {_extConfigSettings.ExportFullFilename} does NOT exist.";
                        _Logger.Info(logMessage);
                        _canExecute = false;
                        base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMessage));
                    }
                }
            }
            catch (Exception ex)
            {
                logMessage = $"{System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(logMessage);
                base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMessage));

            }

            return _canExecute;
        }
        /// <summary>
        /// Initialize and Cleanup only log and raise the StartProcessing and EndProcess status
        /// events. They set up and release nothing.
        /// </summary>
        public override void Initialize()
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);

            base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.StartProcessing, logMessage));
        }
        public override void Execute()
        {
            string optosArguments = string.Empty;
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);

            try
            {
                if (_canExecute)
                {
                    _Logger.Info("Creating new process...");
                    Process proc = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();

                    // The patient record is fetched again by the token's id, so the arguments
                    // reflect the record as it stands when Execute runs.
                    _patientResponseMsg = BridgeServiceHelper.SearchPatientbyPatiendId(_sharedConfigSettings, _tokenResponseMsg.patientId);

                    if (_patientResponseMsg != null)
                    {
                        logMessage = $"Writing out patient demographics for patient Id: {_patientResponseMsg.patientId}.";
                        _Logger.Info(logMessage);
                        // Fields are joined with ^ inside one quoted -sp argument, and names are
                        // cut to 50, 20 and 20 characters. For example, patient 42 named John
                        // Smith, with no middle name, gender male and dob 1980-03-07, gives -sp
                        // "42^Smith^John^^M^19800307^Practitioner^Medium", assuming the cleaning
                        // regex removes nothing from the names.
                        optosArguments = $"-sp \"{_patientResponseMsg.patientId}^{GetPartialString(_patientResponseMsg.lastName, 50)}^{GetPartialString(_patientResponseMsg.firstName, 20)}^" +
                           $"{GetPartialString(_patientResponseMsg.middleName, 20)}^{DecodeGender(_patientResponseMsg.gender)}^{DecodeDate(_patientResponseMsg.dob)}^Practitioner^Medium\"";
                        
                    }
                    else
                    {
                        logMessage = $"Exception: Unable to locate patient with Patient Id: {_tokenResponseMsg.patientId}";
                        _Logger.Error(logMessage);
                        base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMessage));
                    }
                    startInfo.Arguments = optosArguments;

                    if (_extConfigSettings.ExportPatientDemographics) //means that the user requires this or they would NOT have enable the extension
                    {

                        // The working directory is set to the executable's own folder, so the
                        // started process resolves relative paths from there.
                        startInfo.FileName = _extConfigSettings.ExportFullFilename;
                        startInfo.WorkingDirectory = Path.GetDirectoryName(_extConfigSettings.ExportFullFilename);
                        logMessage = $"Export Patient Demographics is enabled and {_extConfigSettings.ExportFullFilename} exists.";
                        _Logger.Info(logMessage);
                    }


                    proc.StartInfo = startInfo;
                    // Start returns as soon as the process is launched. The extension does not
                    // wait for it or read its exit code, and EndProcessing is raised straight
                    // after.
                    proc.Start();

                    base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.EndProcessing, logMessage));
                }
                else
                {
                    logMessage = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(logMessage);
                    base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMessage));
                }

            }
            catch (Exception ex)
            {
                logMessage = $"{System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(logMessage);
                base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, logMessage));
            }
        }
        public override void Cleanup()
        {
            string logMessage = $"Method {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMessage);

            base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.EndProcess, logMessage));
        }

        /// <summary>
        /// Returns an empty string for null or empty input. Otherwise it keeps at most
        /// maxNumberofCharacters characters and then cleans them, so cleaning can leave the result
        /// shorter than the limit. For example, a 25-character first name with a limit of 20 keeps
        /// its first 20 characters before cleaning.
        /// </summary>
        private string GetPartialString(string originalString, int maxNumberofCharacters)
        {
            string tempString = string.Empty;
            if (string.IsNullOrEmpty(originalString)) return tempString;
            if (originalString.Length >= maxNumberofCharacters)
            {
                tempString = originalString.Substring(0, maxNumberofCharacters);
            }
            else
            {
                tempString = originalString.Substring(0);
            }
            return GetCleanString(tempString);
        }

        /// <summary>
        /// Removes every match of the configured ReplaceCharactersRegEx and then every double
        /// quote. Removing quotes keeps a name from closing the quoted -sp argument early.
        /// </summary>
        private string GetCleanString(string originalString)
        {
            return Regex.Replace(originalString, _extConfigSettings.ReplaceCharactersRegEx, "", RegexOptions.None).Replace("\"", string.Empty);
        }

        private string DecodeGender(string originalGender)
        {
            string gender = "O";
            // The comparison is case-sensitive, so "Male" gives "O", and so does a null gender.
            if (originalGender == "male") gender = "M";
            if (originalGender == "female") gender = "F";
            return gender;
        }

        /// <summary>
        /// DateTime.TryParse follows the current culture, so 03/07/1980 may read as March 7 or 3
        /// July depending on the machine. An input of 1980-03-07 gives 19800307, while null or
        /// unparsable input leaves the field empty.
        /// </summary>
        private string DecodeDate(string originalDate)
        {
            string defaultDateTime = "yyyyMMdd";
            if (DateTime.TryParse(originalDate, out DateTime dob))
            {
                return dob.ToString(defaultDateTime);
            }
            return string.Empty;
        }

    }
}
