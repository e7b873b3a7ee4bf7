/*
 * Loads application settings from an exe-style .config file's appSettings into bindable
 * properties, builds two JSON-backed settings managers, and writes a subset of the values back on
 * SaveSettings. Both constructors run Initialize, which reads the config file first and only then
 * creates the system service manager and the user service manager, forwarding the user manager's
 * SettingsValidated event as this object's own. SettingsChanged fires after each read and save
 * that completes its work. SaveSettings reopens the file path recorded by the last read, so a read
 * must have succeeded first; every step logs its entry and logs then rethrows failures.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using log4net;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    /// <summary>
    /// Derives from BindableBase, whose RaisePropertyChanged each property setter calls.
    /// </summary>
    public class SharedConfigSettings : BindableBase
    {
        #region Private Member Attributes
        /// <summary>
        /// Static, so every instance logs through one logger named by the short class name.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(SharedConfigSettings).Name);
        /// <summary>
        /// Set by ReadConfigSettingsfromFile; SaveSettings takes its FilePath, so saving fails
        /// until a read has succeeded.
        /// </summary>
        private Configuration _config;
        /// <summary>
        /// This name goes to both managers: alone to SystemServiceSettingsManager and as the first
        /// argument to UserServiceSettingsManager.
        /// </summary>
        private const string _serviceEnvConfigFilename = "ServiceEnvironmentSettings.json";
        private const string _userServiceSettingsFilename = "UserServiceSettings.json";
        /// <summary>
        /// Empty means GetConfigurationFile falls back to the standard file in the installed app
        /// folder.
        /// </summary>
        private string _configFilename = string.Empty;
        private string _logFilename = string.Empty;
        private string _logFilepath = string.Empty;
        private string _watchedTokenDirectory = string.Empty;
        private string _archiveTokenDirectory = string.Empty;
        private string _filterTokenFiles = string.Empty;
        private string _appExtSearchPattern = string.Empty;
        private string _localAppExtBase = string.Empty;
        private string _tokenAppExtBase = string.Empty;
        private string _sendToRevStartupAssembly = string.Empty;
        private string _sendToRevStartupClass = string.Empty;
        private string _mainAppExe = string.Empty;
        private bool _displayDataMessages = false;
        /// <summary>
        /// The defaults of 1 match the "1" fallback used when the config value is empty.
        /// </summary>
        private int _cacheExpirationMinutes = 1;
        private int _screenRefreshSeconds = 1;
        private bool _displayErrors = false;
        private bool _displayInfoMessages = false;
        private bool _displaySuccessMessages = false;
        private string _documentationPath = string.Empty;
        private string _userGuide = string.Empty;
        #endregion

        #region Event

        /// <summary>
        /// Raised at the end of each ReadConfigSettingsfromFile and SaveSettings call that
        /// completes its work; during construction no handler can be attached yet.
        /// </summary>
        public event EventHandler SettingsChanged;
        /// <summary>
        /// Raised by ValidateAllSettings and whenever the user service settings manager created in
        /// Initialize raises its own SettingsValidated.
        /// </summary>
        public event SettingsValidatedHandler SettingsValidated;

        #endregion

        #region Public Member Attributes
        /// <summary>
        /// Setting this after construction has no effect until ReadConfigSettingsfromFile runs
        /// again, because GetConfigurationFile reads it only then.
        /// </summary>
        public string ConfigFilename
        {
            get { return _configFilename; }
            set
            {
                _configFilename = value;
                // Each setter stores first, then passes its own property name as a string to
                // RaisePropertyChanged, so the string must stay equal to the property name when
                // renaming.
                RaisePropertyChanged("ConfigFilename");
            }
        }
        public string LogFilename
        {
            get { return _logFilename; }
            set
            {
                _logFilename = value;
                RaisePropertyChanged("LogFilename");
            }
        }
        public string LogFilepath
        {
            get { return _logFilepath; }
            set
            {
                _logFilepath = value;
                RaisePropertyChanged("LogFilepath");
            }
        }
        public string WatchedTokenDirectory
        {
            get { return _watchedTokenDirectory; }
            set
            {
                _watchedTokenDirectory = value;
                RaisePropertyChanged("WatchedTokenDirectory");
            }
        }
        public string ArchiveTokenDirectory
        {
            get { return _archiveTokenDirectory; }
            set
            {
                _archiveTokenDirectory = value;
                RaisePropertyChanged("ArchiveTokenDirectory");
            }
        }
        public string FilterTokenFiles
        {
            get { return _filterTokenFiles; }
            set
            {
                _filterTokenFiles = value;
                RaisePropertyChanged("FilterTokenFiles");
            }
        }

        private SystemServiceSettingsManager _serviceEnvironmentSettingsManager;
        /// <summary>
        /// Created and loaded in Initialize; the setter only swaps the reference and does not load
        /// the new instance.
        /// </summary>
        public SystemServiceSettingsManager ServiceEnvironmentSettingsManager
        {
            get
            {
                return _serviceEnvironmentSettingsManager;
            }
            set
            {
                _serviceEnvironmentSettingsManager = value;
                RaisePropertyChanged("ServiceEnvironmentSettingsManager");
            }
        }


        public string MainApplicationEXE
        {
            get { return _mainAppExe; }
            set
            {
                _mainAppExe = value;
                RaisePropertyChanged("MainApplicationEXE");
            }
        }

        public int CacheExpirationMinutes
        {
            get { return _cacheExpirationMinutes; }
            set
            {
                _cacheExpirationMinutes = value;
                RaisePropertyChanged("CacheExpirationMinutes");
            }
        }

        public int ScreenRefreshSeconds
        {
            get { return _screenRefreshSeconds; }
            set
            {
                _screenRefreshSeconds = value;
                RaisePropertyChanged("ScreenRefreshSeconds");
            }
        }

        public string DocumentationPath
        {
            get { return _documentationPath; }
            set
            {
                _documentationPath = value;
                RaisePropertyChanged("DocumentationPath");
            }
        }

        public string UserGuide
        {
            get { return _userGuide; }
            set
            {
                _userGuide = value;
                RaisePropertyChanged("UserGuide");
            }
        }

        private UserServiceSettingsManager _userServiceSettingsManager;
        /// <summary>
        /// Replacing this through the setter attaches no SettingsValidated handler, so results from
        /// the new instance are not forwarded, while SaveSettings saves whichever instance is
        /// current.
        /// </summary>
        public UserServiceSettingsManager UserServiceSettingsManager
        {
            get
            {
                return _userServiceSettingsManager;
            }
            set
            {
                _userServiceSettingsManager = value;
                RaisePropertyChanged("UserServiceSettingsManager");
            }
        }

        public bool DisplayDataMessages
        {
            get { return _displayDataMessages; }
            set
            {
                _displayDataMessages = value;
                RaisePropertyChanged("DisplayDataMessages");
            }
        }
        public bool DisplayErrors
        {
            get { return _displayErrors; }
            set
            {
                _displayErrors = value;
                RaisePropertyChanged("DisplayErrors");
            }
        }
        public bool DisplayInfoMessages
        {
            get { return _displayInfoMessages; }
            set
            {
                _displayInfoMessages = value;
                RaisePropertyChanged("DisplayInfoMessages");
            }
        }
        public bool DisplaySuccessMessages
        {
            get { return _displaySuccessMessages; }
            set
            {
                _displaySuccessMessages = value;
                RaisePropertyChanged("DisplaySuccessMessages");
            }
        }
        public string AppExtSearchPattern
        {
            get { return _appExtSearchPattern; }
            set
            {
                _appExtSearchPattern = value;
                RaisePropertyChanged("AppExtSearchPattern");
            }
        }
        public string LocalAppExtBase
        {
            get
            {
                return _localAppExtBase;
            }
            set
            {
                _localAppExtBase = value;
                RaisePropertyChanged("LocalAppExtBase");
            }
        }
        public string TokenAppExtBase
        {
            get { return _tokenAppExtBase; }
            set
            {
                _tokenAppExtBase = value;
                RaisePropertyChanged("TokenAppExtBase");
            }
        }

        public string SendToRevStartupAssembly
        {
            get { return _sendToRevStartupAssembly; }
            set
            {
                _sendToRevStartupAssembly = value;
                RaisePropertyChanged("SendToRevStartupAssembly");
            }
        }

        public string SendToRevStartupClass
        {
            get { return _sendToRevStartupClass; }
            set
            {
                _sendToRevStartupClass = value;
                RaisePropertyChanged("SendToRevStartupClass");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves the config filename empty, so the standard config file from the installed app
        /// folder is read.
        /// </summary>
        public SharedConfigSettings()
        {
            // Construction failures are logged and passed on, so no caller gets an object whose
            // managers are null and whose properties keep their defaults.
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            // The methodInfo text names the running method through reflection, so a constructor
            // logs "Class SharedConfigSettings Method .ctor called."
            SharedConfigSettings._Logger.Info(methodInfo);
            try
            {
                // Initialize the object
                Initialize();
            }
            catch (Exception ex)
            {
                // Logs the class, method, exception Source and Message but not the stack trace;
                // the bare throw then passes on the original exception with its stack intact.
                string err = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(err);
                throw;
            }
        }
        public SharedConfigSettings(string configFilename)
        {
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);
            try
            {
                // Written to the field, not the property, so no PropertyChanged is raised before
                // Initialize; null or empty falls back to the standard file.
                _configFilename = configFilename;
                Initialize();
            }
            catch (Exception ex)
            {
                string err = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(err);
                throw;
            }
        }
        /// <summary>
        /// Order matters: the config file is read before either manager is created, so a read
        /// failure leaves both managers null.
        /// </summary>
        private void Initialize()
        {
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);
            try
            {
                ReadConfigSettingsfromFile();

                // Loads the system service settings before the user manager is built; that manager
                // takes the same service file name alongside the user settings file.
                _serviceEnvironmentSettingsManager = new SystemServiceSettingsManager(_serviceEnvConfigFilename);
                _serviceEnvironmentSettingsManager.RetrieveAllSettings();

                _userServiceSettingsManager = new UserServiceSettingsManager(_serviceEnvConfigFilename, _userServiceSettingsFilename);
                // Attached before RetrieveAllSettings, so any SettingsValidated raised while the
                // user settings load is already forwarded.
                _userServiceSettingsManager.SettingsValidated += new SettingsValidatedHandler(UserServiceSettingsManager_SettingsValidated);
                _userServiceSettingsManager.RetrieveAllSettings();
            }
            catch (Exception ex)
            {
                string err = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(err);
                // Rethrowing with "throw ex" resets the stack trace to this method; the
                // constructors log it again and pass it on.
                throw ex;
            }
        }

        /// <summary>
        /// Forwards the manager's event arguments unchanged, with this object rather than the
        /// manager as the sender.
        /// </summary>
        private void UserServiceSettingsManager_SettingsValidated(object sender, ValidationEventArgs e)
        {
            // Pass through to any other object that needs to be notified of userServicesSetting validation results.
            OnSettingsValidated(e);
        }

        #endregion

        #region Public Methodss

        /// <summary>
        /// Read the settings from the configuration file - RENVAREX.EvveTix.BridgeManager.exe.config
        /// If the full config file path/name is provided read there on start up.
        /// </summary>
        public void ReadConfigSettingsfromFile()
        {
            // Public, so it can be called again to reload: each call reopens the file, overwrites
            // every property below, raising PropertyChanged for each, and then raises
            // SettingsChanged.
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);
            try
            {
                // A missing explicit file yields null here, and the FullName access below then
                // throws; the catch logs and rethrows it.
                FileInfo configFileInfo = GetConfigurationFile();

                // The map points the configuration system at the resolved file rather than at the
                // running executable's own .config.
                var configMap = new ExeConfigurationFileMap();
                configMap.ExeConfigFilename = configFileInfo.FullName;
                // ConfigurationUserLevel.None opens the mapped file as the application-level
                // configuration, with no per-user files layered over it.
                _config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

                // Set the properties of this class.
                LogFilename = !string.IsNullOrEmpty(_config.AppSettings.Settings["LogFilename"].Value) ? _config.AppSettings.Settings["LogFilename"].Value : string.Empty;
                // As with LogFilename above, each key must exist in appSettings: a missing key
                // makes the indexer return null and reading Value throws, stopping the read with
                // the earlier properties already updated. An empty value becomes string.Empty.
                LogFilepath = !string.IsNullOrEmpty(_config.AppSettings.Settings["LogFilepath"].Value) ? _config.AppSettings.Settings["LogFilepath"].Value : string.Empty;
                WatchedTokenDirectory = !string.IsNullOrEmpty(_config.AppSettings.Settings["WatchedTokenDirectory"].Value) ? _config.AppSettings.Settings["WatchedTokenDirectory"].Value : string.Empty;
                ArchiveTokenDirectory = !string.IsNullOrEmpty(_config.AppSettings.Settings["ArchiveTokenDirectory"].Value) ? _config.AppSettings.Settings["ArchiveTokenDirectory"].Value : string.Empty;
                FilterTokenFiles = !string.IsNullOrEmpty(_config.AppSettings.Settings["FilterTokenFiles"].Value) ? _config.AppSettings.Settings["FilterTokenFiles"].Value : string.Empty;
                // Convert.ToBoolean accepts only true or false, ignoring case; an empty value
                // becomes "false", and text such as "yes" or "1" throws FormatException.
                DisplayDataMessages = Convert.ToBoolean(!string.IsNullOrEmpty(_config.AppSettings.Settings["DisplayDataMessages"].Value) ? _config.AppSettings.Settings["DisplayDataMessages"].Value : "false");
                DisplayErrors = Convert.ToBoolean(!string.IsNullOrEmpty(_config.AppSettings.Settings["DisplayErrors"].Value) ? _config.AppSettings.Settings["DisplayErrors"].Value : "false");
                DisplayInfoMessages = Convert.ToBoolean(!string.IsNullOrEmpty(_config.AppSettings.Settings["DisplayInfoMessages"].Value) ? _config.AppSettings.Settings["DisplayInfoMessages"].Value : "false");
                DisplaySuccessMessages = Convert.ToBoolean(!string.IsNullOrEmpty(_config.AppSettings.Settings["DisplaySuccessMessages"].Value) ? _config.AppSettings.Settings["DisplaySuccessMessages"].Value : "false");

                AppExtSearchPattern = !string.IsNullOrEmpty(_config.AppSettings.Settings["AppExtSearchPattern"].Value) ? _config.AppSettings.Settings["AppExtSearchPattern"].Value : string.Empty;
                LocalAppExtBase = !string.IsNullOrEmpty(_config.AppSettings.Settings["LocalAppExtBase"].Value) ? _config.AppSettings.Settings["LocalAppExtBase"].Value : string.Empty;
                TokenAppExtBase = !string.IsNullOrEmpty(_config.AppSettings.Settings["TokenAppExtBase"].Value) ? _config.AppSettings.Settings["TokenAppExtBase"].Value : string.Empty;
                // SendToRevStartupAssembly and SendToRevStartupClass, like MainAppExe,
                // DocumentationPath and UserGuide below, are read here but not written by
                // SaveSettings.
                SendToRevStartupAssembly = !string.IsNullOrEmpty(_config.AppSettings.Settings["SendToRevStartupAssembly"].Value) ? _config.AppSettings.Settings["SendToRevStartupAssembly"].Value : string.Empty;
                SendToRevStartupClass = !string.IsNullOrEmpty(_config.AppSettings.Settings["SendToRevStartupClass"].Value) ? _config.AppSettings.Settings["SendToRevStartupClass"].Value : string.Empty;

                // The key is MainAppExe, not the property name MainApplicationEXE.
                MainApplicationEXE = !string.IsNullOrEmpty(_config.AppSettings.Settings["MainAppExe"].Value) ? _config.AppSettings.Settings["MainAppExe"].Value : string.Empty;
                // Empty falls back to 1; otherwise the text must parse as a whole Int32, so "2.5"
                // throws FormatException and "3000000000" throws OverflowException. Zero and
                // negative values are accepted without a check.
                CacheExpirationMinutes = Convert.ToInt32(!string.IsNullOrEmpty(_config.AppSettings.Settings["CacheExpirationMinutes"].Value) ? _config.AppSettings.Settings["CacheExpirationMinutes"].Value : "1");
                ScreenRefreshSeconds = Convert.ToInt32(!string.IsNullOrEmpty(_config.AppSettings.Settings["ScreenRefreshSeconds"].Value) ? _config.AppSettings.Settings["ScreenRefreshSeconds"].Value : "1");

                DocumentationPath = !string.IsNullOrEmpty(_config.AppSettings.Settings["DocumentationPath"].Value) ? _config.AppSettings.Settings["DocumentationPath"].Value : string.Empty;
                UserGuide = !string.IsNullOrEmpty(_config.AppSettings.Settings["UserGuide"].Value) ? _config.AppSettings.Settings["UserGuide"].Value : string.Empty;

                // Execute any code identified as a result of the Settings are Changed
                OnSettingsChanged();
            }
            catch(Exception ex)
            {
                // When the read is reached through a constructor, one failure is logged three
                // times: here, in Initialize and in the constructor.
                string err = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(err);
                throw ex;
            }
        }
        /// <summary>
        /// This method uses the provided config file name, if it exists, or the standard config file in the installed app folder
        /// and loads it into a FileInfo object for use.
        /// If the provided file does not exist the returned FileInfo is null.
        /// </summary>
        /// <returns></returns>
        private FileInfo GetConfigurationFile()
        {
            // Only resolves a path; ReadConfigSettingsfromFile opens the file afterwards.
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);

            // Stays null when an explicit file name is given but missing; that error is logged
            // here rather than thrown.
            FileInfo configFileInfo = null;

            // See if the _configFilename is not empty and the file exists otherwise look for it in the folder where the app is installed.
            if (!string.IsNullOrEmpty(_configFilename))
            {
                // ConfigFilename reads the same field just tested, so a relative name resolves
                // against the process's current directory.
                if (File.Exists(ConfigFilename))
                {
                    configFileInfo = new FileInfo(ConfigFilename);
                }
                else
                {
                    SharedConfigSettings._Logger.Error(string.Format("The configuration file {0} does not exist.",ConfigFilename));
                 }
            }
            else // The config file was not provided - use the standard name
            {
                // The standard file name is joined to the folder returned by
                // ConfigSettingsHelper.GetInstalledAppPath.
                string sharedConfigFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), "RENVAREX.EvveTix.BridgeManager.exe.config");
                SharedConfigSettings._Logger.Info(string.Format("The sharedConfigFilename is: {0}", sharedConfigFilename));
                // Unlike the explicit path, this branch does not check that the file exists.
                configFileInfo = new FileInfo(sharedConfigFilename);
            }
            return configFileInfo;
       
        }
        /// <summary>
        /// Saves the Configuration Settings to the configuration file(Executable).config.
        /// Throws an exception if saving the settings fails.
        /// Has no return value.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when an exception occurs.</exception>
        public void SaveSettings()
        {
            // Requires a prior successful read, since the file path comes from _config. The config
            // file is saved before the user service settings, so a failure in the second step
            // leaves the first saved and skips SettingsChanged.
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);

            try
            {
                // Update settings used by the configuration file.
                // Saving opens the file that was read, so values loaded from an explicit path are
                // written back to it.
                var cfg = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = _config.FilePath }, ConfigurationUserLevel.None);
                methodInfo = string.Format("Open Configuration file {0}", cfg.FilePath);
                SharedConfigSettings._Logger.Info(methodInfo);
                // Each key written must already exist in appSettings; a missing one makes the
                // indexer return null, and this throws before Save, leaving the file unchanged.
                cfg.AppSettings.Settings["LogFilename"].Value = LogFilename;
                cfg.AppSettings.Settings["LogFilepath"].Value = LogFilepath;

                cfg.AppSettings.Settings["WatchedTokenDirectory"].Value = WatchedTokenDirectory;
                cfg.AppSettings.Settings["ArchiveTokenDirectory"].Value = ArchiveTokenDirectory;
                cfg.AppSettings.Settings["FilterTokenFiles"].Value = FilterTokenFiles;
                // Convert.ToString(bool) writes "True" or "False", which Convert.ToBoolean parses
                // back on the next read.
                cfg.AppSettings.Settings["DisplayDataMessages"].Value = Convert.ToString(DisplayDataMessages);
                cfg.AppSettings.Settings["DisplayErrors"].Value = Convert.ToString(DisplayErrors);
                cfg.AppSettings.Settings["DisplayInfoMessages"].Value = Convert.ToString(DisplayInfoMessages);
                cfg.AppSettings.Settings["DisplaySuccessMessages"].Value = Convert.ToString(DisplaySuccessMessages);
                cfg.AppSettings.Settings["AppExtSearchPattern"].Value = AppExtSearchPattern;
                cfg.AppSettings.Settings["LocalAppExtBase"].Value = LocalAppExtBase;
                cfg.AppSettings.Settings["TokenAppExtBase"].Value = TokenAppExtBase;

                // Written as decimal text that Convert.ToInt32 parses back on the next read.
                cfg.AppSettings.Settings["CacheExpirationMinutes"].Value = Convert.ToString(CacheExpirationMinutes);
                cfg.AppSettings.Settings["ScreenRefreshSeconds"].Value = Convert.ToString(ScreenRefreshSeconds);

                // Persists only the keys set above; other entries, including the SendToRev,
                // MainAppExe, DocumentationPath and UserGuide keys, keep the values already in the
                // file.
                cfg.Save();
                methodInfo = "Shared Configuration file saved";
                SharedConfigSettings._Logger.Info(methodInfo);

                // Saves the JSON side through the user manager only; the system service manager is
                // not saved here.
                _userServiceSettingsManager.SaveAllSettings();
                // Check for applications using shared services and notify them that the settings have been saved.
                OnSettingsChanged();
            }
            catch (Exception ex)
            {
                methodInfo = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(methodInfo);
                throw ex;
            }
        }

        /// <summary>
        /// Raises the SettingsValidated event - no return value.
        /// </summary>
        public void ValidateAllSettings()
        {
            // Does not call either settings manager, so subscribers receive a newly constructed
            // ValidationEventArgs with whatever values that class sets by default.
            ValidationEventArgs e = new ValidationEventArgs();
            OnSettingsValidated(e);
        }

        /// <summary>
        /// This method fires the SettingsChanged event.
        /// </summary>
        protected virtual void OnSettingsChanged()
        {
            // Handlers run synchronously on the caller's thread; an exception from any handler is
            // logged and rethrown, so it fails the ReadConfigSettingsfromFile or SaveSettings call
            // that raised the event after its work was done.
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);
            try
            {
                // The null check skips raising when nothing is subscribed, as is the case inside
                // the constructor.
                if (SettingsChanged != null)
                    SettingsChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                methodInfo = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(methodInfo);
                throw ex;
            }
        }
        /// <summary>
        /// Reached both from ValidateAllSettings and from the forwarded manager event; a handler
        /// exception is logged and rethrown into whichever of those raised it.
        /// </summary>
        protected virtual void OnSettingsValidated(ValidationEventArgs e)
        {
            string methodInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            SharedConfigSettings._Logger.Info(methodInfo);
            try
            {
                // Notify subscribers of the validation success or failure.
                if (SettingsValidated != null)
                    SettingsValidated(this, e);
            }
            catch (Exception ex)
            {
                methodInfo = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                SharedConfigSettings._Logger.Error(methodInfo);
                throw ex;
            }
        }

        #endregion
    }
}
