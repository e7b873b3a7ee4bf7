/*
 * Loads the extension's settings from the XML .config file that sits beside its own assembly and
 * exposes them as change-notifying properties. It also writes some of them back. The constructor
 * calls ReadSettingsfromFile at once, so a new instance is either loaded or has thrown. That read
 * fills the fields, then builds the system and user ConfigProfileManager objects from the two
 * filenames it found. SaveSettings reopens the same file, writes the popup and completion values,
 * then saves the user profiles, so it depends on the managers created during the read. Both paths
 * end by recomputing validity and raising the base class's settings-changed notice.
 */
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using log4net;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    #region ConfigSettings Class

    public class  ConfigSettings : AppExtConfigSettingsBase
    {
        #region Private Member Data

        /// <summary>
        /// Built by PopulateAllConfigProfiles from SystemProfilesFilename. It stays null until a
        /// read finds the config file.
        /// </summary>
        private ConfigProfileManager _systemConfigProfilesManager;
        /// <summary>
        /// Built by PopulateAllConfigProfiles from UserProfilesFilename. SaveSettings saves through
        /// it, so it must be set before any save.
        /// </summary>
        private ConfigProfileManager _userConfigProfilesManager;

        #endregion


        #region Public Properties

        /// <summary>
        /// The path handed to the system ConfigProfileManager, and empty when the config value is
        /// empty. Setting it raises a change notice but does not reload the profiles.
        /// </summary>
        public string SystemProfilesFilename
        {
            get { return _systemProfilesFilename; }
            set
            {
                _systemProfilesFilename = value;
                RaisePropertyChanged("SystemProfilesFilename");
            }
        }

        public string UserProfilesFilename
        {
            get { return _userProfilesFilename; }
            set
            {
                _userProfilesFilename = value;
                RaisePropertyChanged("UserProfilesFilename");
            }
        }

        public bool DisplayUploadingPopup
        {
            get { return _displayUploadingPopup; }
            set
            {
                _displayUploadingPopup = value;
                RaisePropertyChanged("DisplayUploadingPopup");
            }
        }

        public bool DisplayPostProcessingPopup
        {
            get { return _displayPostProcessingPopup; }
            set
            {
                _displayPostProcessingPopup = value;
                RaisePropertyChanged("DisplayPostProcessingPopup");
            }
        }

        /// <summary>
        /// Defaults to 4000, both here and when the config value is empty. SaveSettings writes it
        /// back in its ToString() form.
        /// </summary>
        public int ClosePopupDelay
        {
            get { return _closePopupDelay; }
            set
            {
                _closePopupDelay = value;
                RaisePropertyChanged("ClosePopupDelay");
            }
        }

        /// <summary>
        /// The subscribe flags have no setters. They change only when ReadSettingsfromFile reads
        /// them, and SaveSettings never writes them back.
        /// </summary>
        public bool SubscribePreProcessor
        {
            get { return _subscribePreProcessor; }
            
        }

        public bool SubscribeProcessor
        {
            get { return _subscribeProcessor; }
            
        }

        public bool SubscribePostProcessor
        {
            get { return _subscribePostProcessor; }

        }

        public ConfigProfileManager SystemConfigProfilesManager
        {
            get { return _systemConfigProfilesManager;}
            set
            {
                _systemConfigProfilesManager = value;
                RaisePropertyChanged("SystemConfigProfilesManager");
            }
        }
        public ConfigProfileManager UserConfigProfilesManager
        {
            get { return _userConfigProfilesManager; }
            set
            {
                _userConfigProfilesManager = value;
                RaisePropertyChanged("UserConfigProfilesManager");
            }
        }
        #endregion

        #region Private/Protected Fields, Properties, and Methods

        /// <summary>
        /// The new modifier hides the base class's _Logger, so code in this class logs under the
        /// name ConfigSettings while code in the base keeps its own logger.
        /// </summary>
        protected new  static ILog _Logger = LogManager.GetLogger(typeof(ConfigSettings).Name);

        /// <summary>
        /// These defaults stay in force when the config file is absent, since the read then changes
        /// nothing.
        /// </summary>
        private bool _displayUploadingPopup = true;
        private bool _displayPostProcessingPopup = true;
        private int _closePopupDelay = 4000;
        
        private string _systemProfilesFilename = string.Empty;
        private string _userProfilesFilename = string.Empty;
        private bool _subscribePreProcessor = true;
        private bool _subscribeProcessor = true;
        private bool _subscribePostProcessor = true;



        #endregion


        #region Constructors

        /// <summary>
        /// Reading happens here, so any parse or profile-loading failure is logged and rethrown and
        /// no instance is returned.
        /// </summary>
        public ConfigSettings()
        {
            string methodInfo = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(methodInfo);

            try
            {
                // Read the settings from the config file
                this.ReadSettingsfromFile();

            }
            catch (Exception e)
            {
                methodInfo = MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " exception: " + e.Source + "-" + e.Message;
                _Logger.Error(methodInfo);
                throw;
            }
        }
        #endregion

        #region Public Methods

        public override void ReadSettingsfromFile()
        {
            string infoMsg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(infoMsg);
            try
            {

                // The config path is the containing assembly's file path with .config appended, so
                // C:\Ext\Ext.dll gives C:\Ext\Ext.dll.config. If that file is missing, the method
                // returns quietly with every value left as it was and no notice raised.
                string configFilename = Assembly.GetAssembly(base.GetType()).Location + ".config";
                if (File.Exists(configFilename))
                {

                    ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();
                    configFileMap.ExeConfigFilename = configFilename;
                    infoMsg = string.Format($"Extension config file: {configFilename} will be read.");
                    _Logger.Info(infoMsg);

                    // ConfigurationUserLevel.None opens the mapped file itself, not a per-user
                    // copy.
                    this._config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);

                    // Each key falls back to a default when its value is empty, so an empty
                    // closePopupDelay becomes "4000" and then 4000. A non-empty value that is not
                    // True or False (case ignored), or not an integer, makes Convert throw. The
                    // catch logs that exception and rethrows it.
                    base.IsConfigComplete = Convert.ToBoolean(!string.IsNullOrEmpty(this._config.AppSettings.Settings["isConfigComplete"].Value) ? this._config.AppSettings.Settings["isConfigComplete"].Value : "False");
                    this._displayUploadingPopup = Convert.ToBoolean(!string.IsNullOrEmpty(this._config.AppSettings.Settings["displayUploadingPopup"].Value) ? this._config.AppSettings.Settings["displayUploadingPopup"].Value : "True");
                    this._displayPostProcessingPopup = Convert.ToBoolean(!string.IsNullOrEmpty(this._config.AppSettings.Settings["displayPostProcessingPopup"].Value) ? this._config.AppSettings.Settings["displayPostProcessingPopup"].Value : "True");
                    // These three go through their properties and so raise change notices. The
                    // boolean fields above and below are set directly and raise none.
                    this.ClosePopupDelay = Convert.ToInt32(!string.IsNullOrEmpty(this._config.AppSettings.Settings["closePopupDelay"].Value) ? this._config.AppSettings.Settings["closePopupDelay"].Value : "4000");
                    this.SystemProfilesFilename = !string.IsNullOrEmpty(this._config.AppSettings.Settings["systemProfilesFilename"].Value) ? this._config.AppSettings.Settings["systemProfilesFilename"].Value : string.Empty;
                    this.UserProfilesFilename = !string.IsNullOrEmpty(this._config.AppSettings.Settings["userProfilesFilename"].Value) ? this._config.AppSettings.Settings["userProfilesFilename"].Value : string.Empty;

                    this._subscribePreProcessor = Convert.ToBoolean(!string.IsNullOrEmpty(this._config.AppSettings.Settings["subscribePreprocessor"].Value) ? this._config.AppSettings.Settings["subscribePreprocessor"].Value : "True");
                    this._subscribeProcessor = Convert.ToBoolean(!string.IsNullOrEmpty(this._config.AppSettings.Settings["subscribeProcessor"].Value) ? this._config.AppSettings.Settings["subscribeProcessor"].Value : "True");
                    this._subscribePostProcessor = Convert.ToBoolean(!string.IsNullOrEmpty(this._config.AppSettings.Settings["subscribePostProcessor"].Value) ? this._config.AppSettings.Settings["subscribePostProcessor"].Value : "True");

                    // Profiles are loaded after validity is set and before the settings-changed
                    // notice. If PopulateAllConfigProfiles throws, listeners get no notice, though
                    // the fields and _settingsValid already hold the new values.
                    ValidateConfigSettings();
                    PopulateAllConfigProfiles();
                    base.RaiseSettingsChanged();

                }
            }
            catch (Exception e)
            {
                infoMsg = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {e.Source}-{e.Message}";
                _Logger.Error(infoMsg);
                throw;
            }

        }


        /// <summary>
        /// A system manager whose profile list is null or empty is an error. The user manager only
        /// needs a non-null list, so zero user profiles is allowed. Each property is assigned
        /// before its check, so after a throw the failing manager is still stored.
        /// </summary>
        private void PopulateAllConfigProfiles()
        {

            string infoMsg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(infoMsg);

            this.SystemConfigProfilesManager = new ConfigProfileManager(ProfileType.SYSTEM, this.SystemProfilesFilename);

            if ((this.SystemConfigProfilesManager.ConfigProfiles == null) || (this.SystemConfigProfilesManager.ConfigProfiles.Count == 0))
            {
                infoMsg = $"Warning: The {this.SystemConfigProfilesManager.GetType().Name} has no configuration profiles.";
                _Logger.Warn(infoMsg);
                throw new Exception(infoMsg);
            }
            

            this.UserConfigProfilesManager = new ConfigProfileManager(ProfileType.USER, this.UserProfilesFilename);
            if (this.UserConfigProfilesManager.ConfigProfiles == null)
            {
                infoMsg = $"Fatal Error: The {this.UserConfigProfilesManager.GetType().Name} ConfigProfiles is null.";
                _Logger.Error(infoMsg);
                throw new Exception(infoMsg);
            }
        }
        

        public override void SaveSettings()
        {
            string infoMsg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(infoMsg);
            try
            {
                string configFilename = Assembly.GetAssembly(base.GetType()).Location + ".config";
                infoMsg = $"Attempting to save Extension config settings using filename: {configFilename}";
                _Logger.Info(infoMsg);
                if (File.Exists(configFilename))
                {

                    ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();
                    configFileMap.ExeConfigFilename = configFilename;
                    // The file is reopened rather than reusing _config, so the write starts from
                    // what is on disk and keys not set below keep their stored values.
                    this._config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);

                    // Now save the settings to the config file
                    this._config.AppSettings.Settings["isConfigComplete"].Value = this._isConfigComplete.ToString();
                    // Only four keys are written. Booleans land as True or False, which the read
                    // parses back.
                    this._config.AppSettings.Settings["displayUploadingPopup"].Value = this._displayUploadingPopup.ToString();
                    this._config.AppSettings.Settings["displayPostProcessingPopup"].Value = this._displayPostProcessingPopup.ToString();
                    this._config.AppSettings.Settings["closePopupDelay"].Value = this._closePopupDelay.ToString();
                    this._config.Save();

                    // User profiles are saved only after the config file, so a failure in Save
                    // leaves them unsaved. This step needs UserConfigProfilesManager, which exists
                    // only after a read that found the file.
                    SaveUserProfiles();
                    ValidateConfigSettings();
                    base.RaiseSettingsChanged();

                }
            }
            catch (Exception e)
            {
                infoMsg = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {e.Source}-{e.Message}";
                _Logger.Error(infoMsg);
                throw;
            }
        }

        

        private void SaveUserProfiles()
        {
            this.UserConfigProfilesManager.SaveAllProfiles();
        }

        
        

        /// <summary>
        /// Validity rests only on the inherited _validationErrMsg: null or empty means valid.
        /// </summary>
        private void ValidateConfigSettings()
        {
            if (string.IsNullOrEmpty(this._validationErrMsg))
                this._settingsValid = true;
            else
                this._settingsValid = false;
        }

        #endregion

    }

    #endregion

}
