/*
 * Provides the on-screen editor for the extension's configuration settings. Initialize must run
 * first: it takes the ConfigManager's SettingsForEdit as this extension's ConfigSettings and makes
 * it the control's DataContext. The two button handlers open standard dialogs and write the chosen
 * folder or command file path into that same settings object, so both rely on Initialize having
 * found settings. ValidationError keeps a running count of binding validation errors raised in the
 * control.
 */
using RENVAREX.Bridge.Extensions.ForumExtension.Configs;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace RENVAREX.Bridge.Extensions.ForumExtension
{
    /// <summary>
    /// Interaction logic for ucAppExtensionConfig.xaml
    /// </summary>
    public partial class ucAppExtensionConfig : System.Windows.Controls.UserControl, IOnScreenConfig
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucAppExtensionConfig).Name);

        #region variables and properties
        private ConfigManager _configManager;
        public ConfigManager ConfigManager
        {
            get { return _configManager; }
            set { _configManager = value; }
        }

        private ConfigSettings _settingsForEdit;

        private int _numberofErrors;


        #endregion

        #region public methods
        public ucAppExtensionConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize local data objects.
        /// </summary>
        public void Initialize(ConfigManager configManager)
        {
            this.ConfigManager = configManager;

            // When SettingsForEdit is null, both _settingsForEdit and the DataContext stay unset,
            // and either button then fails when it reads the settings.
            if (this.ConfigManager.SettingsForEdit != null)
            {
                this._settingsForEdit = (ConfigSettings)configManager.SettingsForEdit;
                this.DataContext = this._settingsForEdit;
            }
        }
        #endregion

        #region event handlers
        private void btnEMRWorklistDirectory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // Starting at MyComputer lets the user browse from the top of the local drives.
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;

            try
            {
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Cancelling leaves the stored directory as it was.
                    _settingsForEdit.EMRWorklistDirectory = fbd.SelectedPath;
                }

            }
            catch (Exception ex)
            {
                methodInfo = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(methodInfo);
                // Logs the failure, then rethrows it with the original exception kept as the inner
                // exception.
                throw new Exception(methodInfo, ex);
            }
        }

        private void btnLaunchForumCommand_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.Filter = "cmd files (*.cmd)|*.cmd|All files (*.*)|*.*";
            // FilterIndex counts from 1, so this selects the cmd filter first.
            ofd.FilterIndex = 1;
            ofd.InitialDirectory = this._settingsForEdit.InitialForumDirectory;

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _settingsForEdit.LaunchForumCommand = ofd.FileName;
            }
        }

        #endregion

        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Added raises the count and every other action lowers it, so the value is the number
            // of errors currently shown.
            if (e.Action == ValidationErrorEventAction.Added)
                this._numberofErrors++;
            else
                this._numberofErrors--;
        }
    }
}
