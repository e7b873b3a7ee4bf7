using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs
{
    /// <summary>
    /// Loads and saves an extension's settings. The settings class is the ConfigSettingsBase
    /// subclass in the extension's assembly; it is stored as "&lt;assembly name&gt;.json" in the
    /// folder of its SettingTypes scope, so all extensions of one assembly share it.
    /// </summary>
    public class ConfigManager
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigManager).Name);

        private AppExtInfoType _appExtInfo;
        private Type _settingsType;
        private List<ConfigSettingsBase> _settings = new List<ConfigSettingsBase>();
        private ConfigSettingsBase _settingsForEdit;

        public AppExtInfoType AppExtInfo
        {
            get { return _appExtInfo; }
        }

        /// <summary>
        /// The settings loaded so far, one per scope.
        /// </summary>
        public IEnumerable<ConfigSettingsBase> Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The settings chosen by the last PrepareForEdit.
        /// </summary>
        public ConfigSettingsBase SettingsForEdit
        {
            get { return _settingsForEdit; }
        }
        #endregion

        #region constructors
        public ConfigManager(AppExtInfoType appExtInfo)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            if (appExtInfo == null)
            {
                throw new ArgumentNullException("appExtInfo");
            }

            _appExtInfo = appExtInfo;
            _settingsType = FindSettingsType(AppExtensionFactory.LoadAppExtAssembly(appExtInfo.AssemblyName));
        }
        #endregion

        #region public methods
        /// <summary>
        /// Loads the settings of the scope (or makes new ones when none are stored), makes them
        /// the SettingsForEdit and returns them.
        /// </summary>
        public ConfigSettingsBase PrepareForEdit(SettingTypes settingType)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            ConfigSettingsBase settings = _settings.FirstOrDefault(p => p.SettingType == settingType);
            if (settings == null)
            {
                settings = LoadSettings(settingType);
                _settings.Add(settings);
            }

            _settingsForEdit = settings;
            return settings;
        }

        /// <summary>
        /// Works out IsConfigComplete of every loaded settings object and writes it to its file.
        /// </summary>
        public void SaveSettings()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            foreach (ConfigSettingsBase settings in _settings)
            {
                settings.CheckConfiguration();

                string settingsFullFilename = GetSettingsFullFilename(settings.SettingType);
                File.WriteAllText(settingsFullFilename, JsonConvert.SerializeObject(settings, Formatting.Indented));

                _Logger.Info(string.Format("The settings of {0} were saved to {1}.", _appExtInfo.AssemblyName, settingsFullFilename));
            }
        }
        #endregion

        #region private methods
        private ConfigSettingsBase LoadSettings(SettingTypes settingType)
        {
            string settingsFullFilename = GetSettingsFullFilename(settingType);
            ConfigSettingsBase settings = null;

            if (File.Exists(settingsFullFilename))
            {
                try
                {
                    settings = (ConfigSettingsBase)JsonConvert.DeserializeObject(File.ReadAllText(settingsFullFilename), _settingsType);
                }
                catch (JsonException ex)
                {
                    _Logger.Error(string.Format("The settings file {0} could not be read and new settings are used: {1}", settingsFullFilename, ex.Message));
                    ConfigSettingsHelper.BackupExistingFile(settingsFullFilename, true);
                }
            }
            else
            {
                _Logger.Info(string.Format("The settings file {0} does not exist yet, new settings are used.", settingsFullFilename));
            }

            bool loaded = settings != null;
            if (!loaded)
            {
                settings = (ConfigSettingsBase)Activator.CreateInstance(_settingsType);
            }

            settings.SettingType = settingType;
            settings.CheckConfiguration();
            // Settings that were never saved are not configured, whatever their defaults say.
            settings.IsConfigComplete = settings.IsConfigComplete && loaded;

            return settings;
        }

        private string GetSettingsFullFilename(SettingTypes settingType)
        {
            return Path.Combine(ConfigHelper.GetConfigPathByType(settingType), _appExtInfo.AssemblyName + ".json");
        }

        /// <summary>
        /// The one concrete ConfigSettingsBase subclass in the extension's assembly. Types that
        /// can't be loaded (e.g. its WPF controls where WPF is missing) are passed over.
        /// </summary>
        private static Type FindSettingsType(Assembly appExtAssembly)
        {
            Type[] types;
            try
            {
                types = appExtAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(p => p != null).ToArray();
            }

            Type settingsType = types.FirstOrDefault(p => !p.IsAbstract && typeof(ConfigSettingsBase).IsAssignableFrom(p));
            if (settingsType == null)
            {
                string message = string.Format("The assembly {0} holds no ConfigSettingsBase class.", appExtAssembly.GetName().Name);
                _Logger.Error(message);
                throw new InvalidOperationException(message);
            }

            return settingsType;
        }
        #endregion
    }
}
