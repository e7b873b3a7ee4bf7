/*
 * Holds the extension's editable settings and checks them for a settings screen. Each setter
 * stores its value and raises a change notice through the base class. The six setters for the
 * Export, Review and Advance switches and their file names or URL also call CheckIsConfigComplete,
 * so the completeness flags follow every edit. The IDataErrorInfo indexer returns a message for
 * each property and also records it through AddValidationMessage. BeginEdit, EndEdit and
 * CancelEdit keep and restore a snapshot of the same six values, and only PrimaryInstallDirectory
 * passes through ValidateProperty before it is stored.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Reflection;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using log4net;

namespace RENVAREX.Bridge.Extensions.OptosExtension.Configs
{
    /// <summary>
    /// The Config Settings class....
    /// </summary>
    public class ConfigSettings : ConfigSettingsBase, IDataErrorInfo
    {
        /// <summary>
        /// Snapshot taken by BeginEdit and read by CancelEdit. It is null outside an edit, so
        /// CancelEdit with no BeginEdit, or after EndEdit, changes nothing.
        /// </summary>
        private ConfigSettings _tempSettings;


        // The following are public in nature to enable all extensions an ability to read the config settings for 
        // their usage....
        private string _primaryInstallDir = string.Empty;

        /// <summary>
        /// Marked Required, and it is the only property whose setter calls ValidateProperty.
        /// </summary>
        [Required()]
        public string PrimaryInstallDirectory
        {
            get { return _primaryInstallDir; }

            set
            {
                // Validation gets the incoming value before the field changes and before listeners
                // hear of the change.
                ValidateProperty("PrimaryInstallDirectory", value);
                _primaryInstallDir = value;
                base.RaisePropertyChanged("PrimaryInstallDirectory");
            }
        }

        /// <summary>
        /// This value and the executable names and regex below take no part in
        /// CheckIsConfigComplete, and CancelEdit does not restore them.
        /// </summary>
        private string _altInstallDir = string.Empty;

        public string AlternateInstallDirectory
        {
            get { return _altInstallDir; }

            set
            {
                _altInstallDir = value;
                base.RaisePropertyChanged("AlternateInstallDirectory");
            }
        }

        private string _captureExe = string.Empty;

        public string CaptureExe
        {
            get { return _captureExe; }

            set
            {
                _captureExe = value;
                base.RaisePropertyChanged("CaptureExe");
            }
        }

        private string _schedulerExe = string.Empty;

        public string SchedulerExe
        {
            get { return _schedulerExe; }

            set
            {
                _schedulerExe = value;
                base.RaisePropertyChanged("SchedulerExe");
            }
        }

        private string _reviewExe = string.Empty;

        public string ReviewExe
        {
            get { return _reviewExe; }

            set
            {
                _reviewExe = value;
                base.RaisePropertyChanged("ReviewExe");
            }
        }

        /// <summary>
        /// Kept as plain text; nothing in this class compiles or tests the pattern.
        /// </summary>
        private string _replaceCharsRegEx = string.Empty;

        public string ReplaceCharactersRegEx
        {
            get { return _replaceCharsRegEx; }

            set
            {
                _replaceCharsRegEx = value;
                base.RaisePropertyChanged("ReplaceCharactersRegEx");
            }
        }

        /// <summary>
        /// The first of three feature switches; at least one of them must be on with its file name
        /// or URL set for the settings to count as complete.
        /// </summary>
        private bool _exportPatientDemographics;

        public bool ExportPatientDemographics
        {
            get { return _exportPatientDemographics; }

            set
            {
                _exportPatientDemographics = value;
                base.RaisePropertyChanged("ExportPatientDemographics");

                // Runs after the change notice, so listeners for ExportPatientDemographics run
                // before IsConfigComplete and IsConfigValid are updated.
                this.CheckIsConfigComplete();
            }
        }

        /// <summary>
        /// Only presence matters to completeness; the indexer's ExportFullFilename check is what
        /// tests the file on disk.
        /// </summary>
        private string _exportFullFilename = string.Empty;

        public string ExportFullFilename
        {
            get { return _exportFullFilename; }

            set
            {
                _exportFullFilename = value;
                base.RaisePropertyChanged("ExportFullFilename");

                this.CheckIsConfigComplete();
            }
        }

        /// <summary>
        /// Review switch; CanExecute in LaunchReview also requires ReviewFullFilename to exist on
        /// disk before it allows a Review launch.
        /// </summary>
        private bool _enableReview;

        public bool EnableReview
        {
            get { return _enableReview; }

            set
            {
                _enableReview = value;
                base.RaisePropertyChanged("EnableReview");

                this.CheckIsConfigComplete();
            }
        }

        private string _reviewFullFilename = string.Empty;

        public string ReviewFullFilename
        {
            get { return _reviewFullFilename; }

            set
            {
                _reviewFullFilename = value;
                base.RaisePropertyChanged("ReviewFullFilename");

                this.CheckIsConfigComplete();
            }
        }

        /// <summary>
        /// Advance switch; with AdvanceBaseUrl set it makes the settings complete, and LaunchReview
        /// tries Advance before Review.
        /// </summary>
        private bool _enableAdvance;

        public bool EnableAdvance
        {
            get { return _enableAdvance; }

            set
            {
                _enableAdvance = value;
                base.RaisePropertyChanged("EnableAdvance");

                this.CheckIsConfigComplete();
            }
        }

        /// <summary>
        /// Checked only for being non-empty, here and in the indexer.
        /// </summary>
        private string _advanceBaseUrl = string.Empty;

        public string AdvanceBaseUrl
        {
            get { return _advanceBaseUrl; }

            set
            {
                _advanceBaseUrl = value;
                base.RaisePropertyChanged("AdvanceBaseUrl");

                this.CheckIsConfigComplete();
            }
        }

        // Logging Infrastructure....
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigSettings).Name);


        /// <summary>
        /// Default constructor for the ConfigSettings class.
        /// </summary>
        #region  ConfigSettings...
        public ConfigSettings()
        {

            // log the execution for complete data flow....
            string logMsg = $"Method {MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(logMsg);

        }
        #endregion

        #region IDataErrorInfo Members...

        /// <summary>
        /// Any one enabled feature with its file name or URL present marks the settings complete
        /// and valid and clears the message; with none of them they are neither. Only presence is
        /// tested here; whether the file exists is left to the indexer.
        /// </summary>
        protected override void CheckIsConfigComplete()
        {
            // Both flags start false on every call, so turning a feature off or clearing its name
            // drops them unless another pair still qualifies.
            this.IsConfigComplete = false;
            this.IsConfigValid = false;

            // if export is enabled and the file is set we are all set on Export....
            if (this.ExportPatientDemographics && !string.IsNullOrEmpty(this.ExportFullFilename))
            {
                this.IsConfigComplete = true;
                this.IsConfigValid = true;
                this.ValidationMessage = string.Empty;
            }

            // if review is enabled and the file is set we are all set on Review....
            if (this.EnableReview && !string.IsNullOrEmpty(this.ReviewFullFilename))
            {
                // These are separate ifs, not else-ifs. For example, Export on with an empty file
                // name and Review on with a file name set still leaves both flags true.
                this.IsConfigComplete = true;
                this.IsConfigValid = true;
                this.ValidationMessage = string.Empty;
            }

            // When no pair qualifies, ValidationMessage is left with whatever text it already
            // held; it is cleared only on success.
            if (this.EnableAdvance && !string.IsNullOrEmpty(this.AdvanceBaseUrl))
            {
                this.IsConfigComplete = true;
                this.IsConfigValid = true;
                this.ValidationMessage = string.Empty;
            }
        }

        /// <summary>
        /// Only four property names have checks, and any other name returns an empty string. Each
        /// failing check also passes its text to AddValidationMessage, so every query that fails
        /// repeats that call.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            #region IDataErrorInfo...
            get
            {
                string errorLog = string.Empty;

                // Figure on what to do now....
                switch (columnName)
                {
                    // Checks only that a name is present, not that the file exists, so the switch
                    // itself is not flagged when the named file is missing.
                    case "ExportPatientDemographics":
                        {
                            if (this.ExportPatientDemographics && string.IsNullOrEmpty(this.ExportFullFilename))
                            {
                                errorLog = "When Export is enabled the Export file is required. ";
                                this.AddValidationMessage(errorLog);
                                return errorLog;
                            }
                        }
                        break;
                    // The name is tested in order, empty first and then File.Exists on disk. With
                    // Export off neither test applies, so an empty or missing file is accepted.
                    case "ExportFullFilename":
                        {
                            if (this.ExportPatientDemographics && string.IsNullOrEmpty(this.ExportFullFilename))
                            {
                                errorLog = "When Export is enabled the Export file is required. ";
                                this.AddValidationMessage(errorLog);
                                return errorLog;
                            }
                            else if (this.ExportPatientDemographics && !string.IsNullOrEmpty(this.ExportFullFilename) && !File.Exists(this.ExportFullFilename))
                            {
                                errorLog = "Export is enabled but the Export file does not exist. ";
                                this.AddValidationMessage(errorLog);
                                return errorLog;
                            }
                        }
                        break;

                    // Same two-step test as the Export file, keyed on EnableReview.
                    case "ReviewFullFilename":
                        {
                            if (this.EnableReview && string.IsNullOrEmpty(this.ReviewFullFilename))
                            {
                                errorLog = "When Review is enabled the Review file is required. ";
                                this.AddValidationMessage(errorLog);
                                return errorLog;
                            }
                            else if (this.EnableReview && !string.IsNullOrEmpty(this.ReviewFullFilename) && !File.Exists(this.ReviewFullFilename))
                            {
                                errorLog = "Review is enabled but the Review file does not exist. ";
                                this.AddValidationMessage(errorLog);
                                return errorLog;
                            }
                        }
                        break;

                    // Only an empty URL is reported; its form is not examined.
                    case "AdvanceBaseUrl":
                        {
                            if (this.EnableAdvance && string.IsNullOrEmpty(this.AdvanceBaseUrl))
                            {
                                errorLog = "When Optos Advance is enabled then the URL is required.";
                                this.AddValidationMessage(errorLog);
                                return errorLog;
                            }
                        }
                        break;
                }

                // Reached when the property has no check or its check passes.
                return string.Empty;
            }
            #endregion
        }

        #endregion

        #region Base Class Edit Methods...

        /// <summary>
        /// Called to BeginEdit for editing to begin 
        /// </summary>
        #region BeginEdit...
        public override void BeginEdit()
        {

            // Only the six values that CancelEdit reads back are used from this copy.
            _tempSettings = this.ShallowCopy() as ConfigSettings;
        }
        #endregion BeginEdit...

        /// <summary>
        /// Called to mark the edit as complete
        /// </summary>
        #region EndEdit...
        public override void EndEdit()
        {

            // Dropping the snapshot keeps the current values, since CancelEdit then finds nothing
            // to restore.
            _tempSettings = null;
        }
        #endregion EndEdit...

        /// <summary>
        /// Called to restore cached data during cancel Edit in case the edits did not work
        /// </summary>
        #region CancelEdit...
        public override void CancelEdit()
        {
            if (_tempSettings != null)
            {
                // Each assignment goes through the public setter, so each one raises its change
                // notice and reruns CheckIsConfigComplete. The flags pass through mixed states
                // until the last line, and after it they match the restored values.
                this.ExportPatientDemographics = _tempSettings.ExportPatientDemographics;
                this.ExportFullFilename = _tempSettings.ExportFullFilename;
                this.EnableReview = _tempSettings.EnableReview;
                this.ReviewFullFilename = _tempSettings.ReviewFullFilename;
                this.EnableAdvance = _tempSettings.EnableAdvance;
                this.AdvanceBaseUrl = _tempSettings.AdvanceBaseUrl;
            }
        }
        #endregion CancelEdit...

        #endregion

    }
}
