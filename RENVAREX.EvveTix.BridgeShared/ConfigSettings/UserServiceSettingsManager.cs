/*
 * Keeps the user's list of UserServiceSetting entries in a JSON file under the common app-data
 * path and coordinates which setting is selected for each ServiceType. The constructor first
 * builds a SystemServiceSettingsManager, whose entries supply the ServiceEnvironmentMapping of
 * generated defaults. It then loads the user file, creating one with a default DEVICE and BRIDGE
 * setting when it is missing. Each loaded or added setting gets an IsSelectedChangedEvent handler:
 * selecting a setting deselects other settings of its type, and deselecting one, or removing a
 * selected one, selects another of that type. ValidateAllSettings reports its outcome through
 * SettingsValidated.
 */
using System;
using System.Reflection;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public class UserServiceSettingsManager : ConfigSettingsManagerBase
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(UserServiceSettingsManager).Name);
        private ObservableCollection<UserServiceSetting> _settings = new ObservableCollection<UserServiceSetting>();
        /// <summary>
        /// This must be set before RetrieveAllSettings can create defaults, because
        /// CreateDefaultSettingByServiceType calls GetMappingByTypes on it.
        /// </summary>
        private SystemServiceSettingsManager _sysSettingsManager;
        /// <summary>
        /// Backing field for ValidationError; IsValid writes this field directly, so changes made
        /// there raise no ValidationError notification.
        /// </summary>
        private string _validationErr = string.Empty;
        public SystemServiceSettingsManager SystemServiceSettingsManager
        {
            get { return _sysSettingsManager; }
            set { _sysSettingsManager = value; }
        }
        /// <summary>
        /// The property has no setter, but RetrieveAllSettings, CreateNewFile and ResetAllSettings
        /// replace the field, so a collection reference held by a caller or binding can go stale
        /// after those calls.
        /// </summary>
        public ObservableCollection<UserServiceSetting> UserSettings
        {
            get { return _settings; }
        }
        /// <summary>
        /// Like UnselectedSettings, this returns null rather than an empty list when UserSettings
        /// is empty.
        /// </summary>
        public List<UserServiceSetting> SelectedSettings
        {
            get
            {
                if(UserSettings != null)
                {
                    return GetSettingsBySelectedStatus(true);
                }
                return null;
            }
        }
        public List<UserServiceSetting> UnselectedSettings
        {
            get
            {
                if (UserSettings != null)
                {
                    return GetSettingsBySelectedStatus(false);
                }
                return null;
            }
        }
        /// <summary>
        /// Reading this property, or SelectedDeviceServiceSetting, can add a default setting to
        /// UserSettings, because GetSelectedSettingByServiceType creates one when no setting of
        /// that type is selected.
        /// </summary>
        public UserServiceSetting SelectedBridgeServiceSetting
        {
            get
            {
                if(UserSettings != null)
                {
                    return GetSelectedSettingByServiceType(ServiceTypes.BRIDGE);
                }
                return null;
            }
        }
        public UserServiceSetting SelectedDeviceServiceSetting
        {
            get
            {
                if (UserSettings != null)
                {
                    return GetSelectedSettingByServiceType(ServiceTypes.DEVICE);
                }
                return null;
            }
        }
        public string ValidationError
        {
            get
            {
                return _validationErr;
            }
            set
            {
                _validationErr = value;
                RaisePropertyChanged("ValidationError");
            }
        }
        /// <summary>
        /// The order matters: the system manager is built and loaded before this manager's own
        /// load, because creating default user settings looks up mappings on it. Any failure from
        /// either load is logged and rethrown, so the constructor does not complete.
        /// </summary>
        public UserServiceSettingsManager(string systemServiceSettingFilename, string partialFilename) : base(partialFilename)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            message = "Constructor called with System Service Settings filename " + systemServiceSettingFilename +
                " and partial User Settings filename " + partialFilename;
            _Logger.Info(message);
            try
            {
                _sysSettingsManager = new SystemServiceSettingsManager(systemServiceSettingFilename);
                _sysSettingsManager.RetrieveAllSettings();
                RetrieveAllSettings();
            }
            catch(Exception ex)
            {
                string innerPath = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                                   System.Reflection.MethodBase.GetCurrentMethod().Name + " exception: " +
                                   ex.Source + "-" + ex.Message;
                _Logger.Error(innerPath);
                throw ex;
            }
        }

        /// <summary>
        /// Deselecting same-type settings runs before the duplicate check, so passing a selected
        /// setting that is already in the collection still deselects the others.
        /// </summary>
        public void AddUserServiceSetting(UserServiceSetting setting)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (setting.IsSelected)
            {
                DeselectRelatedSettings(setting);
            }
            // Contains decides what counts as a duplicate; a new entry gets the selection handler
            // before it joins the collection, the same wiring RetrieveAllSettings gives to loaded
            // entries.
            if (!(_settings.Contains(setting)))
            {
                //Register for new IsSelected Event handler
                setting.IsSelectedChangedEvent += new IsSelectedChanged(Setting_IsSelectedChangedEvent);
                _settings.Add(setting);
            }
            else
            {
                message = string.Format("The User Service Settings already contains setting name {0}, Environment Type {1} and Servie Type {2}.",
                                            setting.Name, setting.EnvironmentType, setting.ServiceType);
                _Logger.Warn(message);
            }
        }
        /// <summary>
        /// Keeps selection in step per type: when a setting becomes selected, the other selected
        /// settings of its type are cleared; when it becomes unselected, SelectRelatedSetting marks
        /// the first setting of that type, in collection order, as selected.
        /// </summary>
        private void Setting_IsSelectedChangedEvent(UserServiceSetting sender, EventArgs e)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (sender.IsSelected)
            {
                DeselectRelatedSettings(sender);
            }
            else
            {
                SelectRelatedSetting(sender);
            }
        }
        /// <summary>
        /// Collects the ValidationMessage of each INVALID setting, each followed by a space; two
        /// invalid settings with messages A and B give "A B " and the method returns false. An
        /// empty collection yields no message and returns true, whereas AllSettingsAreValid returns
        /// false for it.
        /// </summary>
        public virtual bool IsValid()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            _validationErr = string.Empty;
            foreach (UserServiceSetting setting in  UserSettings)
            {
                if (setting.ValidationStatusType == ValidationStatusTypes.INVALID)
                {
                    _validationErr = _validationErr + setting.ValidationMessage + " ";
                }
            }
            if (String.IsNullOrEmpty(ValidationError))
            {
                return true;
            }
            message = "The settings aren't valid because: " + _validationErr + ".";
            _Logger.Warn(message);
            return false;
        }
        public void RemoveUserServiceSetting(UserServiceSetting setting)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            // When the collection is empty nothing happens, not even a warning in the log.
            if (_settings != null && _settings.Count > 0)
            {
                if (_settings.Contains(setting))
                {
                    //Unregister for the IsSelected Event handler
                    setting.IsSelectedChangedEvent -= new IsSelectedChanged(Setting_IsSelectedChangedEvent);
                    _settings.Remove(setting);
                    message = string.Format("Removed the User Service setting named {0} with ServiceType {1} and Environment Type {2}.",
                                            setting.Name, setting.ServiceType, setting.EnvironmentType);
                    // Only a removed selected setting hands its selection on to another of its type.
                    if (setting.IsSelected)
                    {
                        SelectRelatedSetting(setting);
                    }
                }
                else
                {
                    message = string.Format("The User Service Settings collection does not contain setting name {0} with Service Type {1} and Environment Type {2}.",
                                            setting.Name, setting.ServiceType, setting.EnvironmentType);
                    _Logger.Warn(message);
                }
            }
        }

        /// <summary>
        /// Returns null for an empty UserSettings; with entries but no match it returns an empty
        /// list.
        /// </summary>
        public List<UserServiceSetting> GetAllSettingsByServiceType(ServiceTypes serviceType)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (UserSettings != null && UserSettings.Count > 0)
            {
                return (from p
                        in UserSettings
                        where p.ServiceType == serviceType
                        select p).ToList();
            }
            return null;
        }

        /// <summary>
        /// If settings exist but none of this type is selected, First throws, and the catch adds a
        /// selected default setting of that type and runs the lookup again. An empty collection
        /// returns null instead of creating a default.
        /// </summary>
        public UserServiceSetting GetSelectedSettingByServiceType(ServiceTypes serviceType)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            try
            {
                if (UserSettings != null && UserSettings.Count > 0)
                {
                    return (from p
                    in UserSettings
                            where (p.ServiceType == serviceType && p.IsSelected)
                            select p).First();
                }
                return null;
            }
            catch(Exception ex)
            {
                if(ex.Message.Contains("Sequence contains no elements"))
                {
                    UserSettings.Add(CreateDefaultSettingByServiceType(serviceType));
                    // The recursion ends after one step because the added default is selected and
                    // has the requested type, so the second First call finds it.
                    return GetSelectedSettingByServiceType(serviceType);
                }
                string innerPath = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                                   System.Reflection.MethodBase.GetCurrentMethod().Name + " exception: " +
                                   ex.Source + "-" + ex.Message;
                _Logger.Error(innerPath);
                throw ex;
            }
        }

        /// <summary>
        /// True only when there is at least one setting and none is INVALID, so a null or empty
        /// collection counts as not valid; three settings with one INVALID give false.
        /// </summary>
        public override bool AllSettingsAreValid
        {
            get {
                bool allValid = false;
                List<UserServiceSetting> invalidSettings = null;
                if(UserSettings != null && UserSettings.Count > 0)
                {
                    invalidSettings = (from p
                                      in UserSettings
                                      where (p.ValidationStatusType == ValidationStatusTypes.INVALID)
                                      select p).ToList();
                    if(invalidSettings == null || invalidSettings.Count == 0)
                    {
                        allValid = true;
                    }
                }
                
                return allValid;
            }
        }

        /// <summary>
        /// After reading, every deserialized setting gets the selection handler, then the list is
        /// validated, HasUnsavedChanges is cleared and SettingsChanged is raised, so
        /// SettingsValidated always comes before SettingsChanged on a successful load.
        /// </summary>
        public override void RetrieveAllSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            try
            {
                SetFullFilename();
                if (string.IsNullOrEmpty(FullFilename))
                {
                    throw new System.ArgumentNullException("FullFilename");
                }

                if (!System.IO.File.Exists(FullFilename))
                {
                    message = "File not found: User Service Settings file " + FullFilename +
                              " does not exist.";
                    _Logger.Warn(message);
                    // CreateNewFile adds the DEVICE and BRIDGE defaults and saves them, so the
                    // read below finds a file; the deserialized collection then replaces those
                    // in-memory defaults.
                    CreateNewFile();

                }

                using (StreamReader r = File.OpenText(FullFilename))
                {
                    var serializer = new JsonSerializer();
                    // Deserialization creates new objects with no subscribers, so each one is
                    // subscribed to the handler below.
                    _settings = (ObservableCollection<UserServiceSetting>)serializer.Deserialize(r, typeof(ObservableCollection<UserServiceSetting>));
                }
                // A file that deserializes to null, such as an empty file, leads to CreateNewFile,
                // which makes a fresh collection, adds the two defaults and saves them.
                if (UserSettings == null)
                {
                    CreateNewFile();
                }
                else
                {
                    //register all UserServiceSetting IsSelectedChanged handlers
                    foreach (var setting in _settings)
                    {
                        setting.IsSelectedChangedEvent += new IsSelectedChanged(Setting_IsSelectedChangedEvent);
                    }
                    ValidateAllSettings();
                    HasUnsavedChanges = false;
                    OnSettingsChanged();
                }
            }
            catch (JsonException ex)
            {
                message =
                    "RetrieveAllProfiles method encountered a deserialization error: " +
                    ex.Source + "-" + ex.Message + ".";
                _Logger.Error(message);
                // On malformed JSON the file is passed to BackupExistingFile, then CreateNewFile
                // adds the two defaults to whatever _settings holds at that point and saves; the
                // exception is not rethrown.
                ConfigSettingsHelper.BackupExistingFile(FullFilename, true);
                CreateNewFile();
            }
        }      

        public override void SaveAllSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            try
            {
                // Count is never negative, so any non-null collection is written, an empty one
                // included; the system manager, by contrast, skips empty lists.
                if (UserSettings != null && UserSettings.Count >= 0)
                {
                    if (System.IO.File.Exists(FullFilename))
                    {                        
                        ConfigSettingsHelper.BackupExistingFile(FullFilename, true);
                    }
                    // Validation runs before writing but doesn't block it: invalid settings are
                    // still saved, and SettingsValidated reports them.
                    ValidateAllSettings();
                    using (StreamWriter w = System.IO.File.CreateText(FullFilename))
                    {
                        w.Write(JsonConvert.SerializeObject(UserSettings, Formatting.Indented));
                    }
                    message = "The User Service Settings file " + FullFilename + " was saved.";
                    _Logger.Info(message);
                    HasUnsavedChanges = false;
                }
            }
            catch (Exception ex)
            {
                string innerPath = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                                   System.Reflection.MethodBase.GetCurrentMethod().Name + " exception: " +
                                   ex.Source + "-" + ex.Message;
                _Logger.Error(innerPath);
                innerPath = "Unable to save the User Service Settings file as " + FullFilename + ".";
                _Logger.Error(innerPath);
                throw ex;
            }
        }

        /// <summary>
        /// Raises SettingsValidated with VALID and no messages when AllSettingsAreValid holds,
        /// otherwise with INVALID and one formatted line per INVALID setting. An empty collection
        /// is reported INVALID with no messages, because AllSettingsAreValid is false for it and
        /// the message loop only runs when settings exist.
        /// </summary>
        public override void ValidateAllSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            try
            {
                string validationMessage = string.Empty;
                //validate all settings
                ValidationEventArgs ev = new ValidationEventArgs();
                if (!AllSettingsAreValid)
                {
                    ev.ValidationStatusType = ValidationStatusTypes.INVALID;
                    if (UserSettings != null && UserSettings.Count > 0)
                    {
                        var invalidSettings = RetrieveInvalidSettings();
                        if(invalidSettings != null)
                        {
                            foreach (var setting in invalidSettings)
                            {
                                validationMessage = String.Format("Setting named {0} for {1} is not valid, reason: {2}",
                                                        setting.Name, setting.EnvironmentType, setting.ValidationMessage);
                                // For a setting named X in PRODUCTION with message M, the line
                                // reads "Setting named X for PRODUCTION is not valid, reason: M".
                                ev.ValidationMessageCollection.Add(validationMessage);
                            }
                        }
                    }
                }
                else
                {
                    ev.ValidationStatusType = ValidationStatusTypes.VALID;
                    ev.ValidationMessageCollection.Clear();
                }
                OnSettingsValidated(ev);
            }
            catch (Exception ex)
            {
                string innerPath = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                                   System.Reflection.MethodBase.GetCurrentMethod().Name + " exception: " +
                                   ex.Source + "-" + ex.Message;
                _Logger.Error(innerPath);
                throw ex;
            }
        }

        /// <summary>
        /// Only the in-memory list is cleared and marked unsaved; nothing reaches the file until
        /// SaveAllSettings runs.
        /// </summary>
        public override void ResetAllSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            _settings = new ObservableCollection<UserServiceSetting>();
            HasUnsavedChanges = true;
        }

        /// <summary>
        /// Returns null for an empty collection; otherwise it returns a new list, possibly empty,
        /// of the settings whose IsSelected equals the argument.
        /// </summary>
        public List<UserServiceSetting> GetSettingsBySelectedStatus(bool isSelected)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            message = string.Format("isSelected is: {0}", isSelected);
            _Logger.Info(message);
            if(UserSettings != null && UserSettings.Count > 0)
            {
                return (from p
                        in UserSettings
                        where (p.IsSelected == isSelected)
                        select p).ToList();
            }
            return null;
        }

        /// <summary>
        /// Follows the same null-on-empty rule as the other query methods; ValidateAllSettings
        /// checks for that null before looping.
        /// </summary>
        public List<UserServiceSetting> RetrieveInvalidSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            List<UserServiceSetting> invalidSettings = null;
            if (UserSettings != null && UserSettings.Count > 0)
            {
                invalidSettings = (from p
                                    in UserSettings
                                    where (p.ValidationStatusType == ValidationStatusTypes.INVALID)
                                    select p).ToList();               
            }
            return invalidSettings;
        }

        /// <summary>
        /// Clears IsSelected on every other selected setting of the same ServiceType, matched by a
        /// different Name, so a setting sharing the given setting's Name is left alone. Nothing
        /// happens unless the given setting is itself selected.
        /// </summary>
        private void DeselectRelatedSettings(UserServiceSetting setting)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            try
            {
                if (UserSettings != null && UserSettings.Count > 0 && setting.IsSelected)
                {
                    // ToList takes a snapshot, so changing IsSelected inside the loop doesn't
                    // alter the sequence being enumerated.
                    var relatedSettings = (from p
                                            in UserSettings
                                           where (p.ServiceType == setting.ServiceType &&
                                                    p.IsSelected == true && p.Name != setting.Name)
                                           select p).ToList();
                    if (relatedSettings != null && relatedSettings.Count > 0)
                    {
                        message = string.Format("There are {0} settings with the ServiceType {1}.", 
                                                relatedSettings.Count, setting.ServiceType);
                        _Logger.Info(message);
                        // The handler is detached around each change so that, if the setting
                        // raises IsSelectedChangedEvent, Setting_IsSelectedChangedEvent doesn't
                        // run SelectRelatedSetting and select a setting of this type again.
                        foreach (var relSetting in relatedSettings)
                        {
                            //Unregister IsSelected event handler for relSetting
                            relSetting.IsSelectedChangedEvent -= new IsSelectedChanged(Setting_IsSelectedChangedEvent);
                            //Deselect relSetting
                            relSetting.IsSelected = false;
                            //Register IsSelected event handler for relSetting
                            relSetting.IsSelectedChangedEvent += new IsSelectedChanged(Setting_IsSelectedChangedEvent);
                        }
                    }
                    else
                    {
                        message = string.Format("There are no related settings with the ServiceType {0}.",
                                                setting.ServiceType);
                        _Logger.Info(message);
                    }
                }
            }
            catch(InvalidOperationException ex)
            {
                //dont care at this point
                _Logger.Error(ex);
            }
        }
        /// <summary>
        /// Marks the first setting of the given ServiceType, in collection order, as selected. When
        /// no setting of that type exists, First throws InvalidOperationException, which is caught
        /// and logged, so the call changes nothing.
        /// </summary>
        private void SelectRelatedSetting(UserServiceSetting setting)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            try
            {
                if (UserSettings != null && UserSettings.Count > 0)
                {
                    var selectedSetting = (from p
                                             in UserSettings
                                           where (p.ServiceType == setting.ServiceType)
                                           select p).First();
                    if (selectedSetting != null)
                    {
                        selectedSetting.IsSelected = true;
                        message = string.Format("Selected setting with ServiceType {0} and Environment Type {1}.", selectedSetting.ServiceType,
                                                selectedSetting.EnvironmentType);
                        _Logger.Info(message);
                    }
                }
                else
                {
                    message = string.Format("There are no other User Service Settings in the collection.");
                    _Logger.Warn(message);
                }
            }
            catch(InvalidOperationException ex)
            {
                message = string.Format("There are no related setting with Service Type {0}.", setting.ServiceType);
                _Logger.Error(ex);
            }
        }
        private void SetFullFilename()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (string.IsNullOrEmpty(PartialFilename))
            {
                throw new System.ArgumentNullException("PartialFile");
            }
            FullFilename = System.IO.Path.Combine(ConfigSettingsHelper.GetCommonAppDataPath(), PartialFilename);
        }
        /// <summary>
        /// Appends a selected DEVICE setting and a selected BRIDGE setting to the current
        /// collection, creating the collection if it is null, then saves. Both defaults take their
        /// mapping from the system manager, so that manager must already be loaded.
        /// </summary>
        private void CreateNewFile()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (UserSettings == null)
            {
                _settings = new ObservableCollection<UserServiceSetting>();
            }
            UserSettings.Add(CreateDefaultSettingByServiceType(ServiceTypes.DEVICE));
            UserSettings.Add(CreateDefaultSettingByServiceType(ServiceTypes.BRIDGE));
            SaveAllSettings();            
        }
        /// <summary>
        /// Every default uses PRODUCTION, NOTTESTED and IsSelected set to true; for a service type
        /// other than DEVICE or BRIDGE, Name and ServiceType keep whatever a new UserServiceSetting
        /// holds. The mapping is null when the system settings have no entry for that ServiceType
        /// with PRODUCTION.
        /// </summary>
        private UserServiceSetting CreateDefaultSettingByServiceType(ServiceTypes serviceType)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            UserServiceSetting setting = new UserServiceSetting();
            setting.EnvironmentType = EnvironmentTypes.PRODUCTION;
            if (serviceType == ServiceTypes.DEVICE)
            {
                setting.Name = String.Format("RevIntegrator ({0})", setting.EnvironmentType);
                setting.ServiceType = ServiceTypes.DEVICE;
            }
            if (serviceType == ServiceTypes.BRIDGE)
            {
                setting.Name = String.Format("RevIntegrator for Imaging ({0})", setting.EnvironmentType);
                setting.ServiceType = ServiceTypes.BRIDGE;
            }
            setting.TestingStatusType = TestingStatusTypes.NOTTESTED;
            setting.IsSelected = true;
            setting.ServiceEnvironmentMapping = _sysSettingsManager.GetMappingByTypes(setting.ServiceType, setting.EnvironmentType);
            return setting;
        }
    }
}
