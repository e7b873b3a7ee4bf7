using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Xml.Serialization;
using RENVAREX.Bridge.Extensions.ForumExtension.Configs;
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using System.Reflection;

namespace RENVAREX.Bridge.Extensions.ForumExtension
{
    /// <summary>
    /// The code contained within the AppExtensionBase class is provided to make creating your code easier but is not required.
    /// These abstract methods are required to implement the IAppExtension interface.
    /// Building an extension without the AppExtensionBase class requires creating four methods - CanExecute, Configure, Execute, and IsConfigured.
    /// All other methods are provided to the extension by the implementation of the AppExtensionBase class.
    /// </summary>
    public class ExportPatientDemographics : TokenAppExtensionBase
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ExportPatientDemographics).Name);
        #endregion

        #region abstract methods / properties
        private ConfigSettings _extConfigSettings;
        private SharedConfigSettings _sharedConfigSettings;
        private bridgeClient _bridgeSvcClient;
        private searchTokenResponse _tokenResponseMsg;
        private PatientResponseMessage _patientResponseMsg;
        private EncounterResponseMessage _encounterResponseMsg;
        /// <summary>
        /// Set only by CanExecute. While it is false, Execute reports an error and writes nothing.
        /// </summary>
        private bool _canExecute;

        //The ConfigManager property is passed to an IConfigEventHandler if the extension is of type IConfigEventHandler.
        //The extension must contain an instance of the ConfigManager class if it is of type IConfigEventHandler.
        public override RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs.ConfigManager ConfigManager { get; set; }

        //indicate the current setting type for this extension is to be located at the system level, vs at the user level.
        private SettingTypes _currentSettingType = SettingTypes.System;

        #endregion

        #region public methods
        /// <summary>
        /// constructors
        /// </summary>
        public ExportPatientDemographics()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            // Settings are loaded once per instance, so changes saved later are not seen by an
            // instance that already exists.
            this.InitializeLocalObjects();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Initializes the object variables needed for this class.
        /// </summary>
        private void InitializeLocalObjects()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            AppExtInfo appExtInfo = new AppExtInfo();
            AppExtInfoType currentExtInfo = appExtInfo.GetAppExtInfoByObject<ExportPatientDemographics>(this);

            //build the local config manager object so we can load and access the extension's config data objects.
            this.ConfigManager = new ConfigManager(currentExtInfo);

            //this tells the configmanager to load the config settings for this extension, this method also returns
            //the settings object, but we will use the ConfigManager.Settings to get what we want.
            this.ConfigManager.PrepareForEdit(_currentSettingType);

            //now that the configmanager object has been built and loaded, we gain access to the config settings object.
            //assign this object to our local variable.
            this._extConfigSettings = (ConfigSettings)(this.ConfigManager.Settings.Where(p => p.SettingType == this._currentSettingType).First());
        }

        #endregion

        #region Implementations for AppExtensionBase

        /// <summary>
        /// Called after the CanExecute method and indicates the extension is configured and ready to execute.
        /// Returns a boolean value indicating if the extension is properly configured.
        /// When the result is true, the extension is invoked, otherwise the Configure method is
        /// invoked indicating the extension needs to be configured.
        /// </summary>
        /// <returns></returns>
        public override bool IsConfigured()
        {
            string methodInfo = string.Format("Method {0}.{1} called and IsConfigured equals {2}.", 
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, 
                this._extConfigSettings.IsConfigComplete);
            _Logger.Info(methodInfo);
            // The status event carries the same text that was just logged, including the
            // IsConfigured result.
            this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.OtherStatus, methodInfo));

            return this._extConfigSettings.IsConfigComplete;
        }

        /// <summary>
        /// A method invoked when an IsConfigured fails or when invoked from the Test button from the BridgeWeb.
        /// This method creates a window to display all configuration settings found in the Settings property,
        /// which is set by calling the method DisplayConfigurationDialog.
        /// </summary>
        public override void Configure()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.ConfigStatus, methodInfo));

            // The dialog edits the ConfigManager loaded in the constructor, not a fresh copy.
            DisplayConfigHelper displayConfigHelper = new DisplayConfigHelper(this.ConfigManager);
            displayConfigHelper.DisplayConfigurationDialog();

        }

        /// <summary>
        /// Called post the Initialize method, and after the configuration is verified via the IsConfigured method.
        /// This method is used to determine when the Execute method will be called.
        /// Indicates that this extension has all external dependencies which need to be available.
        /// If it is determined that the extension is configured correctly but some external dependency is not
        /// available then this method is used to determine that extension execution is not possible.
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute(SharedConfigSettings sharedConfigSettings, searchTokenResponse tokenResponseMessage, AppExtRuntimeContext context)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                // 1. Perform persistence of the bridge configuration information (user/system) to local variable.
                this._sharedConfigSettings = sharedConfigSettings;


                //2. Perform the assignment of the token response message object to our local variable.
                if (tokenResponseMessage != null && tokenResponseMessage.patientId > 0)
                    this._tokenResponseMsg = tokenResponseMessage;
                else
                {
                    this._canExecute = false;
                    _Logger.Info("The Token Response message is null or does NOT contain a valid patient id.");

                    return this._canExecute;
                }

                // 2. Ensure the extension configs have been loaded.
                // 3. Verify that all external dependencies can be accessed, such as DLL files, executable files, etc.
                if (this._extConfigSettings != null && this._sharedConfigSettings != null && 
                    !string.IsNullOrEmpty(this._extConfigSettings.EMRWorklistDirectory))
                {
                    _Logger.Info("Check for directory: " + this._extConfigSettings.EMRWorklistDirectory);
                    // The folder is checked only here. If it disappears before Execute, the
                    // file write throws and Execute's catch reports the error.
                    if (Directory.Exists(this._extConfigSettings.EMRWorklistDirectory))
                    {
                        _Logger.Info("CanExecute returning true.");
                        _Logger.Info(methodInfo);
                        this._canExecute = true;

                        UserServiceSetting currentUserServiceSetting = this._sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
                        // Both SelectedBridgeServiceSetting and its ServiceEnvironmentMapping must
                        // be non-null. Otherwise a NullReferenceException is raised and reported
                        // by the catch below.
                        ServiceEnvironment currentUserServiceEnvironment = this._sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.ServiceEnvironmentMapping;

                        // The endpoint is chosen by configuration name, and the selected user's
                        // service credentials are attached.
                        this._bridgeSvcClient = new bridgeClient(currentUserServiceEnvironment.EndPointName);
                        this._bridgeSvcClient.ClientCredentials.UserName.UserName = currentUserServiceSetting.Username;
                        this._bridgeSvcClient.ClientCredentials.UserName.Password = currentUserServiceSetting.Password;

                        this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.CanExecute, methodInfo));
                    }
                    else
                    {
                        methodInfo = string.Format("The default import directory of {0} does not exist.", this._extConfigSettings.EMRWorklistDirectory);
                        _Logger.Error(methodInfo);
                        this._canExecute = false;

                        // A missing folder is reported as an Error status. The method then returns
                        // false through the final return.
                        this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Error, methodInfo));
                    }
                }
                else
                {
                    _Logger.Info("CanExecute returning false.");
                    this._canExecute = false;

                    return this._canExecute;
                }
            }
            catch (Exception ex)
            {
                methodInfo = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(methodInfo);
                this._canExecute = false;
                this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Error, methodInfo));
            }

            // Reached after the folder check, whatever its result, and after a caught exception.
            return this._canExecute;
        }

        /// <summary>
        /// Called after the CanExecute method is called.
        /// This method is used to initialize any internal needs of the extension before the execution of the extension.
        /// So that when the Execute method is called the extension is ready to perform its work.
        /// </summary>
        public override void Initialize()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Initializing, methodInfo));
        }

        /// <summary>
        /// Called post the Initialize method.
        /// This method is the core of the extension, it performs the main function.
        /// </summary>
        public override void Execute()
        {
            string methodInfo = string.Empty;

            try
            {
                // 1. Ensure that the canExecute flag has been set to true.
                // 2. Perform get on the patient and encounter based on the contents of the token message.
                // 3. Perform export of patient data 
                //      (populates the XML Based Pull Directory with a file containing the patient data).
                methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
                _Logger.Info(methodInfo);

                // Execute depends on CanExecute having succeeded on this same instance. That call
                // also stores the token and shared settings used below.
                if (this._canExecute)
                {
                    this._patientResponseMsg = EvveTix.BridgeShared.BridgeServiceHelper.SearchPatientbyPatiendId(
                        this._sharedConfigSettings, this._tokenResponseMsg.patientId);

                    if (this._patientResponseMsg != null)
                    {
                        methodInfo = string.Format("Writing out patient demographics for patient Id: {0}, fullname: {1} {2}.",
                            this._patientResponseMsg.patientId, this._patientResponseMsg.firstName, this._patientResponseMsg.lastName);
                        _Logger.Info(methodInfo);

                        // Example: directory C:\Worklist and patientId 42 give
                        // C:\Worklist\PatientDemographics_42.xml. A repeat export for the same
                        // patient replaces that file.
                        string patientFileName = string.Format("{0}\\{1}_{2}.xml", this._extConfigSettings.EMRWorklistDirectory,
                            "PatientDemographics", this._patientResponseMsg.patientId);

                        _Logger.Info(string.Format("Patient demographics full filename: {0}", patientFileName));

                        // The entry is built in memory and written only once it is whole, so a
                        // failure below leaves an earlier file as it was. File.WriteAllText writes
                        // UTF-8 without a byte order mark, which matches the declaration on the
                        // first line.
                        using (StringWriter patientFile = new StringWriter())
                        {
                            patientFile.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                            patientFile.WriteLine("<emr:EMR_XML xmlns:emr=\"http://www.meditec.zeiss.com/czm/emr_xml\">");
                            patientFile.WriteLine("     <emr:worklist_entry>");
                            patientFile.WriteLine("        <emr:patients_name>");
                            // SecurityElement.Escape replaces <, >, &, " and ' with entities, so
                            // names containing them keep the XML well formed.
                            patientFile.WriteLine(string.Format("            <emr:family_name>{0}</emr:family_name>", SecurityElement.Escape(this._patientResponseMsg.lastName)));
                            patientFile.WriteLine(string.Format("            <emr:given_name>{0}</emr:given_name>", SecurityElement.Escape(this._patientResponseMsg.firstName)));
                            patientFile.WriteLine(string.Format("            <emr:middle_name>{0}</emr:middle_name>", SecurityElement.Escape(this._patientResponseMsg.middleName)));
                            // The prefix is always written empty; the response's fields are not
                            // used for it.
                            patientFile.WriteLine("            <emr:name_prefix></emr:name_prefix>");
                            patientFile.WriteLine(string.Format("            <emr:name_suffix>{0}</emr:name_suffix>", SecurityElement.Escape(this._patientResponseMsg.suffix)));
                            patientFile.WriteLine("        </emr:patients_name>");
                            // patient_id is numeric and is written unescaped.
                            patientFile.WriteLine(string.Format("<emr:patient_id>{0}</emr:patient_id>", this._patientResponseMsg.patientId));
                            // The same issuer literal is written for every patient.
                            patientFile.WriteLine(string.Format("<emr:issuer_of_patient_id>{0}</emr:issuer_of_patient_id>", "IxbeRio"));

                            // The birth date element is omitted entirely when dob is null or
                            // empty.
                            if (!string.IsNullOrEmpty(this._patientResponseMsg.dob))
                            {
                                // Parsing uses the current culture. Example: 1975-03-09 is written
                                // as 19750309. An unparseable value throws FormatException, and
                                // no file is written.
                                var dateOfBirth = Convert.ToDateTime(this._patientResponseMsg.dob);
                                patientFile.WriteLine(string.Format("<emr:patients_birth_date>{0}</emr:patients_birth_date>", dateOfBirth.ToString("yyyyMMdd")));
                            }

                            // The comparison is exact and case-sensitive. Any value other than
                            // "male" or "female" omits patients_sex.
                            if (this._patientResponseMsg.gender == "male")
                            {
                                patientFile.WriteLine("<emr:patients_sex>M</emr:patients_sex>");
                            }
                            if (this._patientResponseMsg.gender == "female")
                            {
                                patientFile.WriteLine("<emr:patients_sex>F</emr:patients_sex>");
                            }

                            //if there is an encounter date to associated with this patient, then send that date/time on the file; otherwise use the current date/time stamp.
                            if (this._tokenResponseMsg != null && this._tokenResponseMsg.encounterId > 0)
                            {
                                // The encounter is fetched while the entry is being built.
                                this._encounterResponseMsg = EvveTix.BridgeShared.BridgeServiceHelper.SearchEncounterbyId(this._sharedConfigSettings, this._tokenResponseMsg.encounterId);

                                if (this._encounterResponseMsg != null)
                                {
                                    // Example: encounterId 7 gives ACN_7.
                                    patientFile.WriteLine(string.Format("<emr:accession_number>ACN_{0}</emr:accession_number>", this._encounterResponseMsg.encounterId));
                                    patientFile.WriteLine("<emr:referring_physicians_name>");
                                    patientFile.WriteLine("            <emr:family_name/>");
                                    patientFile.WriteLine("            <emr:given_name/>");
                                    patientFile.WriteLine("            <emr:middle_name/>");
                                    patientFile.WriteLine("            <emr:name_prefix/>");
                                    patientFile.WriteLine("            <emr:name_suffix/>");
                                    patientFile.WriteLine("</emr:referring_physicians_name>");
                                    patientFile.WriteLine("<emr:requesting_physicians_name>");
                                    patientFile.WriteLine("            <emr:family_name/>");
                                    patientFile.WriteLine("            <emr:given_name/>");
                                    patientFile.WriteLine("            <emr:middle_name/>");
                                    patientFile.WriteLine("            <emr:name_prefix/>");
                                    patientFile.WriteLine("            <emr:name_suffix/>");
                                    patientFile.WriteLine("</emr:requesting_physicians_name>");
                                    // yyy pads the year to at least three digits, so four-digit
                                    // years print in full. Example: 15 March 2024 gives 20240315.
                                    patientFile.WriteLine(string.Format("<emr:start_date>{0}</emr:start_date>", this._encounterResponseMsg.startDate.ToString("yyyMMdd")));
                                    patientFile.WriteLine(string.Format("<emr:start_time>{0}</emr:start_time>", this._encounterResponseMsg.startDate.ToString("HHmmss")));
                                }
                                else
                                {
                                    methodInfo = string.Format("Execute exception: An encounter with encounter id #: {0} could not be found.",
                                        this._tokenResponseMsg.encounterId);
                                    _Logger.Error(methodInfo);

                                    // Throwing here writes no file. The outer catch turns this into
                                    // an Error status.
                                    throw new System.Exception(methodInfo);
                                }
                            }
                            else //there was no encounter date passed, use our current time.
                            {
                                // H has no leading zero. Example: 9:05:07 gives ACN_90507 and
                                // 14:05:07 gives ACN_140507. The same value can recur on another
                                // day.
                                patientFile.WriteLine("<emr:accession_number>ACN_{0}</emr:accession_number>", 
                                    DateTime.Now.ToString("Hmmss"));

                                patientFile.WriteLine("<emr:referring_physicians_name>");
                                patientFile.WriteLine("            <emr:family_name/>");
                                patientFile.WriteLine("            <emr:given_name/>");
                                patientFile.WriteLine("            <emr:middle_name/>");
                                patientFile.WriteLine("            <emr:name_prefix/>");
                                patientFile.WriteLine("            <emr:name_suffix/>");
                                patientFile.WriteLine("</emr:referring_physicians_name>");
                                patientFile.WriteLine("<emr:requesting_physicians_name>");
                                patientFile.WriteLine("            <emr:family_name/>");
                                patientFile.WriteLine("            <emr:given_name/>");
                                patientFile.WriteLine("            <emr:middle_name/>");
                                patientFile.WriteLine("            <emr:name_prefix/>");
                                patientFile.WriteLine("            <emr:name_suffix/>");
                                patientFile.WriteLine("</emr:requesting_physicians_name>");
                                // DateTime.Now is read once per line, so the date and time can
                                // straddle midnight.
                                patientFile.WriteLine(string.Format("<emr:start_date>{0}</emr:start_date>", DateTime.Now.ToString("yyyMMdd")));
                                patientFile.WriteLine(string.Format("<emr:start_time>{0}</emr:start_time>", DateTime.Now.ToString("HHmmss")));
                            }

                            patientFile.WriteLine("     </emr:worklist_entry>");
                            patientFile.WriteLine("</emr:EMR_XML>");
                            File.WriteAllText(patientFileName, patientFile.ToString());

                            this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(
                                EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Executing, "Patient demographics exported."));
                        }
                    }
                    else
                    {
                        // No file is written when the patient lookup returns null.
                        methodInfo = string.Format("PatientDemographicExporter.Execute exception: A patient with patient id #: {0} could not be found.",
                            this._tokenResponseMsg.patientId);
                        _Logger.Error(methodInfo);

                        this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(
                        EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Error, methodInfo));
                    }                    
                }
                else
                {
                    methodInfo = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(methodInfo);

                    this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(
                                EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Error, methodInfo));
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here as an Error status. Execute never lets an exception
                // reach its caller.
                methodInfo = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(methodInfo);

                this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(
                                EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Error, methodInfo));
            }
        }

        /// <summary>
        /// Called if the extension is terminated.
        /// This method is used to perform cleanup release all resources allocated to the extension when executed.
        /// </summary>
        public override void Cleanup()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            this.OnExtensionStatusChanged(new EvveTix.BridgeShared.StatusChangedEventArgs(EvveTix.BridgeShared.StatusChangedEventArgs.eStatus.Cleanup, methodInfo));
        }
        #endregion

    }
}
