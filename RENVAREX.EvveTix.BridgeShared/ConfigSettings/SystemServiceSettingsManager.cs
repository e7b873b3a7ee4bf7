/*
 * Loads a list of ServiceEnvironment entries from a JSON file beside the installed application,
 * writes it back, and looks entries up by service and environment type. The constructor loads at
 * once. RetrieveAllSettings builds FullFilename, falls back to CreateNewFile when the file is
 * absent or holds malformed JSON, and raises SettingsChanged after a successful read. Other code,
 * such as the user settings manager, reads entries through GetMappingByTypes. Validation does
 * nothing here and AllSettingsAreValid always returns true.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public class SystemServiceSettingsManager : ConfigSettingsManagerBase
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(SystemServiceSettingsManager).Name);
        private ObservableCollection<ServiceEnvironment> _settings = new ObservableCollection<ServiceEnvironment>();
        /// <summary>
        /// The collection is replaced wholesale by each load, by CreateNewFile and by
        /// ResetAllSettings, so a reference taken earlier keeps pointing at the old collection.
        /// </summary>
        public ObservableCollection<ServiceEnvironment> Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
        public SystemServiceSettingsManager(string partialFilename) : base(partialFilename)
        {
            // The load runs before any caller can use Settings, so the file has already been read,
            // or its absence handled, by the time the constructor returns.
            RetrieveAllSettings();
        }
        public override bool AllSettingsAreValid
        {
            get
            {
                return true;
            }
        }
        public override void RetrieveAllSettings()
        {
            string message = string.Format("Class {0} Method {1} called.",
                                System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                                System.Reflection.MethodBase.GetCurrentMethod().Name);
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
                    message = "File not found: System Service Settings file " + FullFilename +
                              " does not exist.";
                    _Logger.Warn(message);
                    // CreateNewFile saves an empty collection, and SaveAllSettings writes nothing
                    // when Settings is empty, so the file can still be missing here; the second
                    // Exists check then skips the read, and Settings stays empty with no
                    // SettingsChanged raised.
                    CreateNewFile();

                }
                if (System.IO.File.Exists(FullFilename))
                {
                    using (StreamReader r = File.OpenText(FullFilename))
                    {
                        var serializer = new JsonSerializer();
                        Settings = (ObservableCollection<ServiceEnvironment>)serializer.Deserialize(r, typeof(ObservableCollection<ServiceEnvironment>));
                    }
                    // A file that parses to null or to an empty list is treated as an error; this
                    // is not a JsonException, so the catch below does not handle it and it reaches
                    // the caller.
                    if (Settings == null || Settings.Count == 0)
                    {
                        throw new Exception("Error: Unable to retrieve Settings from full filename " +
                                            FullFilename + ".");
                    }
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
                // On malformed JSON the file is passed to BackupExistingFile and Settings becomes
                // an empty collection; the exception is not rethrown.
                ConfigSettingsHelper.BackupExistingFile(FullFilename, true);
                CreateNewFile();
            }
        }

        private void SetFullFilename()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (String.IsNullOrEmpty(PartialFilename))
            {
                throw new ArgumentNullException("PartialFilename");
            }
            // The file sits under the installed application path, while the user settings file
            // uses the common app-data path.
            FullFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), PartialFilename);
        }
        private void CreateNewFile()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            Settings = new ObservableCollection<ServiceEnvironment>();
            SaveAllSettings();

        }
        public override void SaveAllSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            // A null or empty collection is never written, so saving can't replace an existing
            // file with an empty list.
            if (Settings != null && Settings.Count > 0)
            {
                if (System.IO.File.Exists(FullFilename))
                {
                    ConfigSettingsHelper.BackupExistingFile(FullFilename, true);
                }
                // CreateText creates the file or truncates an existing one, so the current file is
                // passed to BackupExistingFile before it is overwritten.
                using (StreamWriter w = System.IO.File.CreateText(FullFilename))
                {
                    w.Write(JsonConvert.SerializeObject(Settings, Formatting.Indented));
                }
                message = "The System Service Settings file " + FullFilename + " was saved.";
                _Logger.Info(message);
                HasUnsavedChanges = false;
            }
        }

        public override void ValidateAllSettings()
        {
            //do nothing
        }

        public override void ResetAllSettings()
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            // Only the in-memory collection is replaced; nothing is saved and HasUnsavedChanges is
            // left as it was.
            Settings = new ObservableCollection<ServiceEnvironment>();
        }

        /// <summary>
        /// Returns the first entry matching both types, or null when nothing matches or the list is
        /// empty; the user manager stores the result as ServiceEnvironmentMapping on the default
        /// settings it creates.
        /// </summary>
        public ServiceEnvironment GetMappingByTypes(ServiceTypes serviceType, EnvironmentTypes environmentType)
        {
            if(Settings != null && Settings.Count > 0)
            {
                return (from p
                        in Settings
                        where (p.ServiceType == serviceType && p.EnvironmentType == environmentType)
                        select p).FirstOrDefault();
            }
            return null;
        }
    }
}
