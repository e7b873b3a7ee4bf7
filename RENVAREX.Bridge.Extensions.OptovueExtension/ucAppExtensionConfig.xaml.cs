/*
 * Backs the settings panel. Initialize binds the view to the ConfigManager's edit copy of
 * ConfigSettings, and the handlers write straight into that copy, so its setters run their
 * validation and completeness checks. The browse button pre-fills the export path from a search of
 * the install directories, then lets the user pick an executable; unchecking export clears the
 * path. Initialize must run before any handler, since they all use _settingsForEdit.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using RENVAREX.Bridge.Extensions.OptovueExtension.Configs;

namespace RENVAREX.Bridge.Extensions.OptovueExtension
{
    /// <summary>
    /// Interaction logic for ucAppExtensionConfig.xaml
    /// </summary>
    public partial class ucAppExtensionConfig : UserControl, IOnScreenConfig
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(ucAppExtensionConfig).Name);
        private ConfigManager _configManager;
        private ConfigSettings _settingsForEdit;
        /// <summary>
        /// Incremented on Added and decremented on Removed, so it tracks the number of binding
        /// validation errors currently raised.
        /// </summary>
        private int _numberofErrors;

        public ConfigManager ConfigManager { get => _configManager; set => _configManager = value; }


        public ucAppExtensionConfig()
        {
            InitializeComponent();
        }

        #region IOnScreenConfig member
        public void Initialize(ConfigManager configManager)
        {
            ConfigManager = configManager;
            // The cast throws if SettingsForEdit is not a ConfigSettings.
            _settingsForEdit = (ConfigSettings)ConfigManager.SettingsForEdit;
            // Bindings in the view resolve against the edit copy, not against the saved settings.
            this.DataContext = _settingsForEdit;
        }
        #endregion

        #region user events

        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // ValidationErrorEventAction has only Added and Removed, so the else branch handles
            // removals.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _numberofErrors++;
            }
            else
            {
                _numberofErrors--;
            }
        }

        /// <summary>
        /// The path found by the primary or alternate exe search also chooses the dialog's starting
        /// folder. Cancelling the dialog keeps that path, or the one set before.
        /// </summary>
        private void btnExportFullfilename_Click(object sender, RoutedEventArgs e)
        {
            // The primary exe name takes precedence, and the alternate name is searched only when
            // the primary search finds nothing.
            string exportFilename = ConfigHelper.SearchForFile(_settingsForEdit.PrimaryInstallDirectory, _settingsForEdit.AlternateInstallDirectory, _settingsForEdit.PrimaryExportExe);
            if (!string.IsNullOrEmpty(exportFilename))
            {
                _settingsForEdit.ExportFullFilename = exportFilename;
            }
            else
            {
                exportFilename = ConfigHelper.SearchForFile(_settingsForEdit.PrimaryInstallDirectory, _settingsForEdit.AlternateInstallDirectory, _settingsForEdit.AlternateExportExe);
                if (!string.IsNullOrEmpty(exportFilename))
                {
                    _settingsForEdit.ExportFullFilename = exportFilename;
                }
            }

            // Assigned even when the dialog is cancelled, so the setter reruns the completeness
            // check with the kept path.
            _settingsForEdit.ExportFullFilename = DisplayandGetOpenFilename(_settingsForEdit.ExportFullFilename);
        }

        #endregion

        private void cbEnablePatientExport_Changed(object sender, RoutedEventArgs e)
        {
            if (_settingsForEdit.ExportPatientDemographics)
                txtExportFullfilename.Focus();

            // Clearing the path while export is off keeps IsConfigComplete false and leaves no
            // path behind to be saved.
            if(!_settingsForEdit.ExportPatientDemographics)
                _settingsForEdit.ExportFullFilename = string.Empty;
        }

        #region private methods

        private string DisplayandGetOpenFilename(string fullFilename = "")
        {
            string exportFilename = fullFilename;
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // Reset runs first so that the options set below are the only non-default ones.
            openFileDialog.Reset();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            // The dialog starts in the current file's folder only when that file exists; otherwise
            // it starts at the My Computer special folder.
            if (!string.IsNullOrEmpty(fullFilename) && File.Exists(fullFilename))
            {
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(fullFilename);
            }
            else
            {
                openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyComputer);
            }
            openFileDialog.Filter = "exe files (*.exe)|*.exe";
            openFileDialog.FilterIndex = 1;
            // Open the file.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only an OK result replaces the input; any other result returns the input
                // unchanged.
                exportFilename = openFileDialog.FileName;
            }

            return exportFilename;
        }

        #endregion
    }
}
