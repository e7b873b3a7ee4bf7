/*
 * Exports one patient's demographics as a small HL7 text file into the configured export folder.
 * The constructor loads this extension's Site-level ConfigSettings through a ConfigManager, and
 * IsConfigured and Configure report on and edit those settings. CanExecute checks the token's
 * patient id and the export folder, saves the shared settings and token, and sets the _canExecute
 * flag that Execute requires. Execute then looks up the patient through BridgeServiceHelper and
 * writes MSH, EVN and PID lines to a file named from the location, patient and time. CanExecute
 * and Execute catch exceptions and report them as statuses instead of throwing.
 */
using RENVAREX.Bridge.Extensions.LocalFileExtension.Configs;
using RENVAREX.Bridge.Extensions.LocalFileExtension.Properties;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

namespace RENVAREX.Bridge.Extensions.LocalFileExtension {
    using ExtensionControlLibrary;

    public class HL7PatientDemographics : TokenAppExtensionBase {
        private static ILog _Logger = LogManager.GetLogger(typeof(HL7PatientDemographics).Name);
        private ConfigSettings _extConfigSettings;
        private SharedConfigSettings _sharedConfigSettings;
        private bridgeClient _bridgeSvcClient;
        private UserServiceSetting _userSvcSetting;
        /// <summary>
        /// This is the only setting level the class loads and edits; it is used both for
        /// PrepareForEdit and to pick the settings entry.
        /// </summary>
        private SettingTypes _currentSettingType = SettingTypes.Site;

        /// <summary>
        /// These fields are set by CanExecute and read by Execute, so they carry state between the
        /// two calls on the same instance. A rejected token or a missing folder sets _canExecute to
        /// false but leaves any earlier token in place.
        /// </summary>
        private searchTokenResponse _tokenResponseMsg;
        private PatientResponseMessage _patientResponseMsg;
        private bool _canExecute;


        public override ConfigManager ConfigManager { get; set; }

        public HL7PatientDemographics() {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            //Initialize local objects
            InitializeLocalObjects();
        }

        private void InitializeLocalObjects() {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            //Get the AppExtInfo object corresponding to this Extension from the AppExtensions.json file
            AppExtInfoType appExtInfo = new AppExtInfo().GetAppExtInfoByObject(this);

            //Create a ConfigManager object based on the app extension info
            ConfigManager = new ConfigManager(appExtInfo);
            // The entry chosen next must have SettingType Site. First throws if there is none, and
            // the cast throws if it is not a ConfigSettings; either exception escapes the
            // constructor.
            ConfigManager.PrepareForEdit(_currentSettingType);

            //Set the local _extConfigSettings object
            _extConfigSettings = (ConfigSettings)ConfigManager.Settings.Where(p => p.SettingType == _currentSettingType).First();
        }

        public override bool IsConfigured() {
            // IsConfigComplete comes from the base settings class; the same value is logged, sent
            // in the IsConfigured status and returned.
            string logMsg = string.Format("Method {0}.{1} called and IsConfigured equals {2}.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, _extConfigSettings.IsConfigComplete);
            _Logger.Info(logMsg);

            OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.IsConfigured, logMsg));
            return _extConfigSettings.IsConfigComplete;
        }

        public override void Configure() {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Configure, logMsg));
            // DisplayConfigHelper gets this instance's ConfigManager, the one whose Site settings
            // were loaded in the constructor.
            DisplayConfigHelper displayHelper = new DisplayConfigHelper(ConfigManager);
            displayHelper.DisplayConfigurationDialog();
        }

        public override bool CanExecute(SharedConfigSettings sharedConfigSettings, searchTokenResponse tokenResponseMessage, AppExtRuntimeContext rtContext) {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            try {
                _sharedConfigSettings = sharedConfigSettings;
                // A patient id of zero or below is rejected just like a null token, before any
                // settings or folder are checked. The method then returns false without raising a
                // status event.
                if (tokenResponseMessage != null && tokenResponseMessage.patientId > 0) {
                    _tokenResponseMsg = tokenResponseMessage;
                }
                else {
                    _canExecute = false;
                    _Logger.Info("The Token Response message is null or does NOT contain a valid patient id.");
                    return _canExecute;
                }

                if (_extConfigSettings != null) {
                    //Check to verify that the configured HL7ExportPath exists.
                    //If it does, canExecute is set to True.
                    if (Directory.Exists(_extConfigSettings.HL7ExportPath)) {
                        logMsg = string.Format("The HL7 Export Path {0} exists.", _extConfigSettings.HL7ExportPath);
                        _Logger.Info(logMsg);

                        _canExecute = true;

                        //Capture the User Service Settings
                        _userSvcSetting = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;

                        // The client is built from the endpoint name of the selected service
                        // environment and given that setting's username and password. An exception
                        // from any of these steps is caught below and sets _canExecute back to
                        // false.
                        ServiceEnvironment svcEnv = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.ServiceEnvironmentMapping;
                        _bridgeSvcClient = new bridgeClient(svcEnv.EndPointName);

                        _bridgeSvcClient.ClientCredentials.UserName.UserName = _userSvcSetting.Username;
                        _bridgeSvcClient.ClientCredentials.UserName.Password = _userSvcSetting.Password;

                        OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.CanExecuteSucceeded, logMsg));
                    }
                    else {
                        logMsg = string.Format("The HL7 Export Path {0} DOES NOT exist.", _extConfigSettings.HL7ExportPath);
                        _Logger.Info(logMsg);

                        _canExecute = false;
                        OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.CanExecuteException, logMsg));
                    }
                }
            }
            catch (Exception ex) {
                // The catch reports the exception source and message as a CanExecuteException
                // status rather than rethrowing, so callers learn of the failure only from the
                // false result and the event.
                logMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                _canExecute = false;

                OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.CanExecuteException, logMsg));
            }

            return _canExecute;
        }

        public override void Initialize() {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Initialize, logMsg));
        }

        public override void Execute() {
            string filename = string.Empty;
            // This starting value is never written out: TryParse always assigns the out argument,
            // and only a successful parse is formatted.
            DateTime birthDate = new DateTime(1970, 1, 1);


            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            try {
                // Execute depends on the state that CanExecute stores, so calling it first, or
                // after a failed check, only logs and raises an ExecuteException status.
                if (_canExecute) {
                    _Logger.Info("Creating new process...");

                    // The lookup uses the token's patient id and the shared settings saved by
                    // CanExecute.
                    _patientResponseMsg = BridgeServiceHelper.SearchPatientbyPatiendId(_sharedConfigSettings, _tokenResponseMsg.patientId);

                    // A null patient, or a missing user service setting, is reported as a patient
                    // that could not be found, using the token's id.
                    if (_patientResponseMsg != null && _userSvcSetting != null) {
                        logMsg = string.Format("Writing out patient demographics for patient Id: {0}.", _patientResponseMsg.patientId);
                        _Logger.Info(logMsg);

                        // For example, location 12 and patient 345 give a name starting
                        // "i-12-345-", followed by the fourteen-digit local timestamp and ".txt".
                        filename = string.Format("i-{0}-{1}-{2}.txt", _userSvcSetting.LocationId, _patientResponseMsg.patientId, GetFormattedDate(DateTime.Now));

                        // File.CreateText overwrites a file of the same name, so two exports of
                        // one patient within the same second leave only the later file. The using
                        // block closes the file before the success status is raised.
                        using (TextWriter writer = File.CreateText(Path.Combine(_extConfigSettings.HL7ExportPath, filename))) {
                            _Logger.Info(string.Format("ExportPatientDemographics created a new file {0}", Path.Combine(_extConfigSettings.HL7ExportPath, filename)));

                            //01 - write the HL7 Message Header Line
                            writer.WriteLine(string.Format("MSH|^~\\&|20/20 Exam Room|{0}|20/20 Call Center|20/20 Call Center|{1}|ADT^A01^ADT_A01|{1}{2}|P|2.5.1", _userSvcSetting.LocationId, _patientResponseMsg.patientId, GetFormattedDate(DateTime.Now)));
                            // The header above carries the location id in the sending facility
                            // field, the message type ADT^A01 and a control id that joins the
                            // patient id to a timestamp. DateTime.Now is read again for that
                            // timestamp, so it can differ from the file name's stamp when a second
                            // passes in between.
                            writer.WriteLine("EVN|A04");

                            //02 - write the HL7PID segment
                            // PID holds patientId, lastName^firstName, then the birth date as eight
                            // digits in yyyyMMdd order; an empty or unparseable birth date is left
                            // empty.
                            writer.WriteLine(string.Format("PID|{0}|{1}^{2}|{3}", _patientResponseMsg.patientId, _patientResponseMsg.lastName, _patientResponseMsg.firstName, DateTime.TryParse(_patientResponseMsg.dob, out birthDate) ? GetShortDate(birthDate) : string.Empty));
                        }

                        OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.ExecuteSucceeded, "Patient demographics exported."));
                    }
                    else {
                        logMsg = string.Format("Exception: Unable to locate patient with Patient Id: {0}", _tokenResponseMsg.patientId);
                        _Logger.Error(logMsg);
                        OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.ExecuteException, logMsg));
                    }
                }
                else {
                    logMsg = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(logMsg);

                    OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.ExecuteException, logMsg));
                }
            }
            catch (Exception ex) {
                // Any failure while looking up the patient or writing the file, such as a missing
                // or read-only folder, ends here. A partly written file may remain, and the
                // exception is reported as an ExecuteException status instead of being thrown.
                logMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);

                OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.ExecuteException, logMsg));
            }
        }

        public override void Cleanup() {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Cleanup, logMsg));
        }

        /// <summary>
        /// Produces fourteen digits, from year through second, in local time when given
        /// DateTime.Now; used in the file name and the header.
        /// </summary>
        private string GetFormattedDate(DateTime originalDate) {
            return originalDate.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Only the date part is kept; any time of day parsed from dob is dropped.
        /// </summary>
        private string GetShortDate(DateTime originalDate) {
            return originalDate.ToString("yyyyMMdd");
        }
    }
}
