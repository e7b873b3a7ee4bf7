/*
 * Code-behind for the settings control, which edits the ConfigManager's SettingsForEdit object
 * through WPF binding. Initialize must run before any button or checkbox event, since the handlers
 * dereference _settingsForEdit, which it sets. Path changes go through the ConfigSettings setter,
 * so validation and change notification still happen.
 */
using RENVAREX.Bridge.Extensions.LocalFileExtension.Configs;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace RENVAREX.Bridge.Extensions.LocalFileExtension {
    /// <summary>
    /// Interaction logic for ucAppExtensionConfig.xaml
    /// </summary>
    public partial class ucAppExtensionConfig : UserControl, IOnScreenConfig {

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucAppExtensionConfig).Name);

        private ConfigManager _configManager;
        private ConfigSettings _settingsForEdit;
        /// <summary>
        /// ValidationError raises and lowers this count as binding errors are added and removed.
        /// </summary>
        private int _numberofErrors;

        public ConfigManager ConfigManager {
            get {
                return _configManager;
            }
            set {
                _configManager = value;
            }
        }

        public ucAppExtensionConfig() {
            InitializeComponent();
        }

        public void Initialize(ConfigManager configManager) {
            ConfigManager = configManager;

            _settingsForEdit = (ConfigSettings)ConfigManager.SettingsForEdit;
            this.DataContext = _settingsForEdit;
        }

        private void btnHL7ExportPath_Click(object sender, RoutedEventArgs e) {
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "Choose an HL7 Export Path";
            fbd.ShowNewFolderButton = true;

            // The dialog opens at the current path only when that path exists; otherwise it keeps
            // its default starting folder.
            if (!string.IsNullOrEmpty(_settingsForEdit.HL7ExportPath) && System.IO.Directory.Exists(_settingsForEdit.HL7ExportPath)) {
                fbd.SelectedPath = _settingsForEdit.HL7ExportPath;
            }

            System.Windows.Forms.DialogResult selectionResult = fbd.ShowDialog();

            // Cancelling or closing the dialog leaves the stored path unchanged.
            if (selectionResult == System.Windows.Forms.DialogResult.OK) {
                _settingsForEdit.HL7ExportPath = fbd.SelectedPath;
            }
        }

        private void ValidationError(object sender, ValidationErrorEventArgs e) {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberofErrors++;
            else
                _numberofErrors--;
        }

        private void cbEnableHL7PatientExport_Changed(object sender, RoutedEventArgs e) {
            if (_settingsForEdit.EnableHL7Export) {
                txtHL7ExportPath.Focus();
            }

            // Unchecking the box clears the path, which satisfies the ConfigSettings checks
            // because they apply only while export is enabled. Checking the box again leaves the
            // path empty, so a folder must be chosen again.
            if (!_settingsForEdit.EnableHL7Export) {
                _settingsForEdit.HL7ExportPath = string.Empty;
            }
        }
    }
}
