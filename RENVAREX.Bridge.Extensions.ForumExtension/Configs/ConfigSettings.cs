/*
 * Holds the forum extension's editable settings and raises a property-change notification through
 * the base class on each set. The two required properties pass the incoming value to
 * ValidateProperty before storing it. The IDataErrorInfo indexer rechecks those two against the
 * file system when asked and appends each message to the base validation messages. The constructor
 * only logs, so a new instance starts with empty strings and the fixed forum path.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.IO;

using log4net;

namespace RENVAREX.Bridge.Extensions.ForumExtension.Configs
{
    /// <summary>
    /// Extension settings edited in the configuration form. Only EMRWorklistDirectory and
    /// LaunchForumCommand are validated here, through IDataErrorInfo. AlternateLaunchForumCommand
    /// is only checked when CanExecute runs.
    /// </summary>
    public class ConfigSettings : ConfigSettingsBase, IDataErrorInfo
    {
        /// <summary>
        /// The logger is named by the class's short name, not its full name.
        /// </summary>
        private static readonly ILog _Logger = LogManager
          .GetLogger(typeof(ConfigSettings).Name);

        /// <summary>
        /// Empty defaults mean a fresh instance fails both required checks in the indexer until
        /// values are set.
        /// </summary>
        private string _emrWorklistDirectory = string.Empty;
        private string _launchForumCommand = string.Empty;
        private string _altLaunchForumCommand = string.Empty;
        private string _initialForumDirectory = @"C:\Program Files\CZM\FORUM Viewer\api";
        private string _forumUsername = string.Empty;
        private string _forumPassword = string.Empty;

        [Required]
        public string EMRWorklistDirectory
        {
            get
            {
                return this._emrWorklistDirectory;
            }
            set
            {
                // ValidateProperty receives the new value before the field changes.
                ValidateProperty("EMRWorklistDirectory", value);
                this._emrWorklistDirectory = value;
                // Raised after the field is set, so a handler that reads the property gets the new
                // value.
                this.RaisePropertyChanged("EMRWorklistDirectory");
            }
        }

        /// <summary>
        /// Read-only with no setter, so it always returns the fixed default path.
        /// </summary>
        public string InitialForumDirectory
        {
            get
            {
                return this._initialForumDirectory;
            }
        }

        [Required]
        public string LaunchForumCommand
        {
            get
            {
                return this._launchForumCommand;
            }
            set
            {
                ValidateProperty("LaunchForumCommand", value);
                this._launchForumCommand = value;
                this.RaisePropertyChanged("LaunchForumCommand");
            }
        }

        public string AlternateLaunchForumCommand
        {
            get
            {
                return this._altLaunchForumCommand;
            }
            set
            {
                // This setter makes no ValidateProperty call, unlike the two required properties.
                this._altLaunchForumCommand = value;
                this.RaisePropertyChanged("AlternateLaunchForumCommand");
            }
        }


        public string ForumUsername
        {
            get
            {
                return this._forumUsername;
            }
            set
            {
                this._forumUsername = value;
                this.RaisePropertyChanged("ForumUsername");
            }
        }

        public string ForumPassword
        {
            get
            {
                return this._forumPassword;
            }
            set
            {
                this._forumPassword = value;
                this.RaisePropertyChanged("ForumPassword");
            }
        }

        #region Constructor

        public ConfigSettings()
        {
            // Only logs, so every field keeps its initializer value.
            string methodResults = string.Format("Method {0}.{1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodResults);
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Returns an empty string when the named property is valid or is not validated here. Every
        /// error found is also added, once, to the base ValidationMessage.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Example: a null EMRWorklistDirectory returns the "is required" message, and a
                // path naming no existing folder returns "does not exist".
                string errorResults = string.Empty;

                switch (columnName)
                {
                    case "EMRWorklistDirectory":
                        // IsNullOrEmpty does not treat whitespace as empty. A value of spaces goes
                        // on to Directory.Exists, which returns false, so it yields the "does not
                        // exist" message.
                        if (string.IsNullOrEmpty(this.EMRWorklistDirectory))
                        {
                            errorResults = @"EMRWorklistDirectory is required. ";
                            base.AddValidationMessage(errorResults);
                        }
                        else if (!Directory.Exists(this.EMRWorklistDirectory))
                        {
                            // The folder is checked each time this is queried, so deleting it
                            // later brings this error back without the property changing.
                            errorResults = @"The EMRWorklistDirectory does not exist. ";
                            base.AddValidationMessage(errorResults);
                        }
                        break;
                    case "LaunchForumCommand":
                        if (string.IsNullOrEmpty(this.LaunchForumCommand))
                        {
                            errorResults = "The Launch Forum executable command is required. ";
                            base.AddValidationMessage(errorResults);
                        }
                        else if (!File.Exists(this.LaunchForumCommand))
                        {
                            // File.Exists returns false for a folder path, so a command pointing
                            // at a directory also gets this message.
                            errorResults = "The Launch Forum executable command cannot be found. ";
                            base.AddValidationMessage(errorResults);
                        }
                        break;
                }

                // The checks for each property exclude each other, so at most one message is
                // returned per query.
                return errorResults;
            }
        }

        #endregion
    }
}
