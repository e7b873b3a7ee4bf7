/*
 * Provides the on-screen editor for the extension's settings, working on the ConfigManager's
 * SettingsForEdit object. Initialize must be called first, because the button and checkbox
 * handlers read _settingsForEdit, which is null until then. Each browse button first searches the
 * primary and alternate install directories for known executable names to prefill a path, then
 * lets the user pick an .exe in a file dialog. The checkbox handlers focus the matching field when
 * an option is turned on. When an option is turned off, they clear the export or review path, or
 * disable the advance URL box.
 */
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.Bridge.Extensions.OptosExtension.Configs;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace RENVAREX.Bridge.Extensions.OptosExtension
{
    /// <summary>
    /// Interaction logic for ucAppExtensionConfig.xaml
    /// </summary>
    public partial class ucAppExtensionConfig : System.Windows.Controls.UserControl, IOnScreenConfig
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucAppExtensionConfig).Name);
        private ConfigManager _configManager;
        /// <summary>
        /// Handlers write to this object directly, and it is also the DataContext that the XAML
        /// bindings read.
        /// </summary>
        private Configs.ConfigSettings _settingsForEdit;

        private int _numberofErrors;
        public ConfigManager ConfigManager { get => _configManager; set => _configManager = value; }

        public ucAppExtensionConfig()
        {
            InitializeComponent();
        }

        public void Initialize(ConfigManager configManager)
        {
            ConfigManager = configManager;
            // The cast throws InvalidCastException if SettingsForEdit holds some other settings
            // type.
            _settingsForEdit = (Configs.ConfigSettings)ConfigManager.SettingsForEdit;
            this.DataContext = _settingsForEdit;
        }

        private void btnExportFullfilename_Click(object sender, RoutedEventArgs e)
        {
            // The capture executable is tried first, and the scheduler executable only when the
            // capture executable isn't found. If neither is found, the earlier path stays as the
            // dialog's starting point.
            string foundFile = ConfigHelper.SearchForFile(_settingsForEdit.PrimaryInstallDirectory, _settingsForEdit.AlternateInstallDirectory, _settingsForEdit.CaptureExe);
            if (!string.IsNullOrEmpty(foundFile))
            {
                _settingsForEdit.ExportFullFilename = foundFile;
            }
            else
            {
                foundFile = ConfigHelper.SearchForFile(_settingsForEdit.PrimaryInstallDirectory, _settingsForEdit.AlternateInstallDirectory, _settingsForEdit.SchedulerExe);
                if (!string.IsNullOrEmpty(foundFile))
                {
                    _settingsForEdit.ExportFullFilename = foundFile;
                }
            }
            // Cancelling the dialog keeps the path found by the search above, or the one set before.
            _settingsForEdit.ExportFullFilename = DisplayandGetOpenFilename(_settingsForEdit.ExportFullFilename);
        }

        private void btnReviewFileCommand_Click(object sender, RoutedEventArgs e)
        {
            // Only the review executable name is searched for, with no fallback name.
            string foundFile = ConfigHelper.SearchForFile(_settingsForEdit.PrimaryInstallDirectory, _settingsForEdit.AlternateInstallDirectory, _settingsForEdit.ReviewExe);
            if (!string.IsNullOrEmpty(foundFile))
            {
                _settingsForEdit.ReviewFullFilename = foundFile;
            }
            // As with export, cancelling the dialog keeps the found or earlier review path.
            _settingsForEdit.ReviewFullFilename = DisplayandGetOpenFilename(_settingsForEdit.ReviewFullFilename);
        }

        /// <summary>
        /// Returns the chosen file, or the given one when the user cancels. The dialog opens in
        /// the folder of the current file only if that file exists.
        /// </summary>
        private string DisplayandGetOpenFilename(string fullFilename = "")
        {

            string sFullFilename = fullFilename;
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Reset();

            // These checks stop the dialog from returning a file or folder that does not exist.
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            if (!string.IsNullOrEmpty(fullFilename) && System.IO.File.Exists(fullFilename))
            {
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(fullFilename);
            }
            else
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            }


            // Only .exe files are offered, matching the executable paths these fields hold.
            dlg.Filter = "exe files (*.exe)|*.exe";
            dlg.FilterIndex = 1;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                sFullFilename = dlg.FileName;
            }

            return sFullFilename;

        }

        /// <summary>
        /// Tracks how many binding validation errors are currently raised. Added increments the
        /// count and any other action, that is a removal, decrements it.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                this._numberofErrors++;
            else
                this._numberofErrors--;
        }
        /// <summary>
        /// Unchecking export clears its path, so no executable path lingers once export is turned
        /// off.
        /// </summary>
        private void cbEnablePatientExport_Changed(object sender, RoutedEventArgs e)
        {
            if (_settingsForEdit.ExportPatientDemographics)
            {
                txtExportFullfilename.Focus();
            }

            if (!_settingsForEdit.ExportPatientDemographics)
            {
                _settingsForEdit.ExportFullFilename = string.Empty;
            }
        }
        private void cbEnableReview_Changed(object sender, RoutedEventArgs e)
        {
            if (_settingsForEdit.EnableReview)
            {
                txtReviewFilename.Focus();
            }

            if (!_settingsForEdit.EnableReview)
            {
                _settingsForEdit.ReviewFullFilename = string.Empty;
            }
        }
        /// <summary>
        /// Unlike the other two options, turning advance off only disables the URL box and keeps
        /// the URL value.
        /// </summary>
        private void cbEnableAdvance_Changed(object sender, RoutedEventArgs e)
        {
            if (_settingsForEdit.EnableAdvance)
            {
                txtAdvanceUrl.IsEnabled = true;
                txtAdvanceUrl.Focus();
            }

            if (!_settingsForEdit.EnableAdvance)
            {
                txtAdvanceUrl.IsEnabled = false;
            }
        }
    }
}
