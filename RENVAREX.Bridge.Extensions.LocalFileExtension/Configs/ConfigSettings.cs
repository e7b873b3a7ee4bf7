/*
 * Holds this extension's export settings as an editable, data-bound object and reports field
 * errors to WPF through IDataErrorInfo. Each property setter passes the new value to the base
 * class's ValidateProperty, then stores it and raises a change notification. The indexer reads the
 * stored fields, not the incoming value. Its two checks depend on each other: a path is required,
 * and must name an existing directory, only while export is enabled.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using log4net;
using System.IO;
using System.Reflection;

namespace RENVAREX.Bridge.Extensions.LocalFileExtension.Configs {
    public class ConfigSettings : ConfigSettingsBase, System.ComponentModel.IDataErrorInfo {
        private static ILog _Logger = LogManager.GetLogger(typeof(ConfigSettings).Name);
        /// <summary>
        /// Export starts enabled with an empty path, so a new instance fails both column checks
        /// until a path is chosen.
        /// </summary>
        private bool _enableHL7Export = true;
        private string _hl7ExportPath = string.Empty;

        private string _importPath = string.Empty;

        public ConfigSettings() {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);
        }

        //Support Validation
        string System.ComponentModel.IDataErrorInfo.this[string columnName] {
            // WPF reads this indexer each time a bound value changes. A failing read adds its
            // message to ValidationMessage once; it is not cleared here.
            get {
                string errMsg = string.Empty;
                // Only the two export columns are checked; any other column name falls through and
                // reports no error.
                switch (columnName) {
                    case "EnableHL7Export":
                        if (EnableHL7Export && string.IsNullOrEmpty(HL7ExportPath)) {
                            errMsg = "When HL7 Export is enabled, the HL7 Export Path is required. ";
                            AddValidationMessage(errMsg);
                            return errMsg;
                        }
                        break;
                    case "HL7ExportPath":
                        if (EnableHL7Export && string.IsNullOrEmpty(HL7ExportPath)) {
                            errMsg = "When EnableHL7Export is enabled, the HL7 Export Path is required. ";
                            AddValidationMessage(errMsg);
                            return errMsg;
                        } else if (EnableHL7Export && !string.IsNullOrEmpty(HL7ExportPath) && !System.IO.Directory.Exists(HL7ExportPath)) {
                            errMsg = "When EnableHL7Export is enabled, the HL7 Export Path directory is required and must exist.";
                            AddValidationMessage(errMsg);
                            return errMsg;
                        }
                        break;
                }

                //Simple validation check
                return string.Empty;
            }
        }

        public bool EnableHL7Export {
            get { return _enableHL7Export; }
            set {
                ValidateProperty("EnableHL7Export", value);
                _enableHL7Export = value;
                this.RaisePropertyChanged("EnableHL7Export");
            }
        }

        public string HL7ExportPath {
            get { return _hl7ExportPath; }
            set {
                ValidateProperty("HL7ExportPath", value);
                _hl7ExportPath = value;
                this.RaisePropertyChanged("HL7ExportPath");
            }
        }
    }
}
