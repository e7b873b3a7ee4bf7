/*
 * Holds this extension's editable settings: two install directories, two candidate export
 * executable names, the INI file name, and the export switch with its chosen executable path.
 * Setting a directory or the INI name re-resolves INIFullFilename, while the export switch and
 * path drive the base class's completeness flags. Validation for the export pair is reported
 * through IDataErrorInfo. BeginEdit, EndEdit and CancelEdit keep a snapshot so an edit session can
 * roll back the export pair.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace RENVAREX.Bridge.Extensions.OptovueExtension.Configs
{
    public class ConfigSettings : ConfigSettingsBase, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Static logger keyed by the short type name and shared by every instance.
        /// </summary>
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(ConfigSettings).Name);
        /// <summary>
        /// Snapshot taken by BeginEdit; while it is null, CancelEdit does nothing.
        /// </summary>
        private ConfigSettings _tempSettings;
        private string _primaryInstallDir = string.Empty;
        private string _altInstallDir = string.Empty;
        private string _primaryExportExe = string.Empty;
        private string _altExportExe = string.Empty;
        private string _iniFilename = string.Empty;
        /// <summary>
        /// Resolved INI path, filled only by DetermineFullINIFilename or a direct set; it stays
        /// empty until a search succeeds.
        /// </summary>
        private string _iniFullFilename = string.Empty;
        private bool _exportPatientDemographics;
        private string _exportFullFilename = string.Empty;

        [Required]
        public string PrimaryInstallDirectory
        {
            get { return _primaryInstallDir; }
            set
            {
                // Validation runs against the incoming value before it is stored, so the check
                // sees the new value rather than the old one.
                ValidateProperty(nameof(PrimaryInstallDirectory), value);
                _primaryInstallDir = value;
                base.RaisePropertyChanged(nameof(PrimaryInstallDirectory));
                // The INI search depends on this directory, so it reruns only after the new value
                // is stored and announced.
                DetermineFullINIFilename();
            }
        }

        [Required]
        public string AlternateInstallDirectory
        {
            get { return _altInstallDir; }
            set
            {
                ValidateProperty(nameof(AlternateInstallDirectory), value);
                _altInstallDir = value;
                base.RaisePropertyChanged(nameof(AlternateInstallDirectory));
                DetermineFullINIFilename();
            }
        }

        [Required]
        public string PrimaryExportExe
        {
            get { return _primaryExportExe; }
            set
            {
                ValidateProperty(nameof(PrimaryExportExe), value);
                _primaryExportExe = value;
                base.RaisePropertyChanged(nameof(PrimaryExportExe));
            }
        }

        [Required]
        public string AlternateExportExe
        {
            get { return _altExportExe; }
            set
            {
                ValidateProperty(nameof(AlternateExportExe), value);
                _altExportExe = value;
                base.RaisePropertyChanged(nameof(AlternateExportExe));
            }
        }

        public string INIFullFilename
        {
            get { return _iniFullFilename; }
            // The setter does no validation and no search, so assigning it directly does not
            // trigger DetermineFullINIFilename and cannot recurse into it.
            set
            {
                _iniFullFilename = value;
                base.RaisePropertyChanged(nameof(INIFullFilename));
            }
        }

        [Required]
        public string INIFilename
        {
            get { return _iniFilename; }
            set
            {
                ValidateProperty(nameof(INIFilename), value);
                _iniFilename = value;
                base.RaisePropertyChanged(nameof(INIFilename));
                DetermineFullINIFilename();
            }
        }

        public bool ExportPatientDemographics
        {
            get { return _exportPatientDemographics; }
            set
            {
                _exportPatientDemographics = value;
                base.RaisePropertyChanged(nameof(ExportPatientDemographics));
                // Each toggle recomputes IsConfigComplete and IsConfigValid, so turning export off
                // marks the configuration incomplete at once.
                CheckIsConfigComplete();
            }
        }

        public string ExportFullFilename
        {
            get
            {
                return _exportFullFilename;
            }
            set
            {
                _exportFullFilename = value;
                base.RaisePropertyChanged(nameof(ExportFullFilename));
                // A new path changes completeness but does not rerun the INI search, even though
                // that search's fallback uses this path's drive root; the fallback is tried again
                // only when a directory or the INI name next changes.
                CheckIsConfigComplete();
            }
        }

        public ConfigSettings()
        {
            string message = string.Format("Method {0}.{1} called.", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Runs while every name is still empty, so this first search uses empty directories
            // and an empty file name; real resolution happens as the properties are assigned.
            DetermineFullINIFilename();
        }

        #region properties IDataErrorInfo member

        /// <summary>
        /// Queried per property name; only the two export properties are checked, and every other
        /// name returns an empty string, meaning no error. Each failing query also records its
        /// message through AddValidationMessage.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.this[string columnName]
        {
            get
            {
                string validationMessage = string.Empty;
                switch (columnName)
                {
                    case "ExportPatientDemographics":
                        // Example: with export switched on and an empty path, both property names
                        // return a required-file message, so either bound field can show the
                        // error.
                        if (ExportPatientDemographics && string.IsNullOrEmpty(ExportFullFilename))
                        {
                            validationMessage = "When Export Patient Demographics is enabled " +
                                "the Optovue Revue, iVue or Export file is required. ";
                            AddValidationMessage(validationMessage);
                            return validationMessage;
                        }
                        break;
                    case "ExportFullFilename":
                        if (ExportPatientDemographics && string.IsNullOrEmpty(ExportFullFilename))
                        {
                            validationMessage = "Export Patient Demographics is enabled " +
                                "so the Optovue Revue, iVue or Export file is required. ";
                            AddValidationMessage(validationMessage);
                            return validationMessage;
                        }
                        else if(ExportPatientDemographics && !string.IsNullOrEmpty(ExportFullFilename) && !File.Exists(ExportFullFilename))
                        {
                            validationMessage = "The Optovue export file does not exist. ";
                            AddValidationMessage(validationMessage);
                            return validationMessage;
                        }
                        break;

                }

                return string.Empty;
            }
        }
        #endregion

        #region base members

        public override void BeginEdit()
        {
            // Captures the current values so that CancelEdit has something to restore from.
            _tempSettings = this.ShallowCopy() as ConfigSettings;
        }

        public override void EndEdit()
        {
            _tempSettings = null;
        }

        public override void CancelEdit()
        {
            // Only ExportPatientDemographics and ExportFullFilename are rolled back; edits to
            // directories, exe names and the INI name stay. The values go through the setters, so
            // notifications fire and the completeness check reruns; because the switch is restored
            // first, the final check sees both restored values.
            if (_tempSettings != null)
            {
                ExportPatientDemographics = _tempSettings.ExportPatientDemographics;
                ExportFullFilename = _tempSettings.ExportFullFilename;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Marks the configuration complete and valid once export is on and a path is set, and
        /// neither while export is off or the path is empty.
        /// </summary>
        protected override void CheckIsConfigComplete()
        {
            if (ExportPatientDemographics && !string.IsNullOrEmpty(ExportFullFilename))
            {
                IsConfigComplete = true;
                IsConfigValid = true;
                // ValidationMessage is cleared only on success; the else branch leaves any earlier
                // message in place.
                ValidationMessage = string.Empty;
            }
            else
            {
                IsConfigComplete = false;
                IsConfigValid = false;
            }
        }

        /// <summary>
        /// Looks first for INIFilename under the two install directories. If that fails, it retries
        /// with the exe's drive root as the alternate directory. It runs again whenever a directory
        /// or the INI name is set.
        /// </summary>
        private void DetermineFullINIFilename()
        {
            string message = string.Format("Method {0}.{1} called.", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            string iniFullFilename = ConfigHelper.SearchForFile(this.PrimaryInstallDirectory, this.AlternateInstallDirectory, this.INIFilename);
            // A failed search leaves INIFullFilename unchanged, so a path found earlier is kept.
            if (!string.IsNullOrEmpty(iniFullFilename))
            {
                INIFullFilename = iniFullFilename;
            }
            else if (!string.IsNullOrEmpty(ExportFullFilename))
            {
                // Example: an export path of C:\Apps\Export\tool.exe gives C:\ as the second
                // search location, paired with the primary install directory.
                string exportDrive = Directory.GetDirectoryRoot(this.ExportFullFilename);
                iniFullFilename = ConfigHelper.SearchForFile(PrimaryInstallDirectory, exportDrive, this.INIFilename);
                if (!string.IsNullOrEmpty(iniFullFilename))
                {
                    INIFullFilename = iniFullFilename;
                }
            }
            // Tests the property rather than the local, so a path kept from an earlier run is
            // logged as well.
            if (!string.IsNullOrEmpty(INIFullFilename))
            {
                message = string.Format("The Optovue INI file: {0} exists and will be used.", INIFullFilename);
                _Logger.Info(message);
            }
        }
        #endregion
    }
}
