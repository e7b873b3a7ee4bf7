/*
 * Code-behind for a WPF panel that edits one DeviceConfigProfile. The profile and both settings
 * objects are dependency properties marked Inherits, so a value set on this control is also seen
 * by its child elements. The folder button writes a chosen path into the profile and clears its
 * ValidationError. The test button opens a modal EncounterTests dialog, whose selection event
 * stores the workflow test on the profile and closes the dialog. NumberofErrors keeps a running
 * count of validation errors through the ValidationError handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Reflection;

using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using log4net;


namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucDeviceProfileDetails.xaml
    /// </summary>
    public partial class ucDeviceProfileDetails : System.Windows.Controls.UserControl
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(ucDeviceProfileDetails).Name);
        /// <summary>
        /// Running count of validation errors. For example, two Added events followed by one
        /// Removed event leave it at 1.
        /// </summary>
        public int NumberofErrors;
        /// <summary>
        /// Any action other than Added, which in WPF is Removed, lowers the count by one.
        /// </summary>
        private void ValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                NumberofErrors++;
            else
                NumberofErrors--;
        }
        /// <summary>
        /// Callers can read the collection, but only this class can replace it.
        /// </summary>
        private ObservableCollection<ValidationError> _validationErrors = new ObservableCollection<ValidationError>();

        public ObservableCollection<ValidationError> ValidationErrors
        {
            get
            {
                return _validationErrors;
            }
            private set { _validationErrors = value; }
        }

        public RENVAREX.EvveTix.BridgeShared.ConfigSettings.SharedConfigSettings SharedConfigSetting
        {
            get { return (RENVAREX.EvveTix.BridgeShared.ConfigSettings.SharedConfigSettings)GetValue(SharedConfigSettingProperty); }
            set { SetValue(SharedConfigSettingProperty, value); }
        }
        /// <summary>
        /// Inherits lets a value set on this control flow down the element tree to children that
        /// read the same property. The default is null.
        /// </summary>
        public static readonly DependencyProperty SharedConfigSettingProperty =
        DependencyProperty.Register("SharedConfigSetting", typeof(RENVAREX.EvveTix.BridgeShared.ConfigSettings.SharedConfigSettings), typeof(RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls.ucDeviceProfileDetails),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public ConfigSettings ExtensionConfigSettings
        {
            get { return (ConfigSettings)GetValue(ExtensionConfigSettingProperty); }
            set { SetValue(ExtensionConfigSettingProperty, value); }
        }
        public static readonly DependencyProperty ExtensionConfigSettingProperty =
        DependencyProperty.Register("ExtensionConfigSetting", typeof(RENVAREX.Bridge.Extensions.SendtoRevExtension.ConfigSettings), typeof(RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls.ucDeviceProfileDetails),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public DeviceConfigProfile DeviceConfigProfile
        {
            get { return (DeviceConfigProfile)GetValue(DeviceProfileProperty); }
            set { SetValue(DeviceProfileProperty, value); }
        }
        /// <summary>
        /// SelectTest_Click and DisplayandGetOpenFolder write into this profile, so set it before
        /// either button is used.
        /// </summary>
        public static readonly DependencyProperty DeviceProfileProperty =
        DependencyProperty.Register("DeviceProfile", typeof(DeviceConfigProfile), typeof(RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls.ucDeviceProfileDetails),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private EncounterTests _testsDialog = null;
        private WorkflowTest _workflowTest = null;
       
        public ucDeviceProfileDetails()
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            InitializeComponent();
        }
        private void btnWatchedFolder_Click(object sender, RoutedEventArgs e)
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            this.DisplayandGetOpenFolder();
        }

        private void SelectTest_Click(object sender, RoutedEventArgs e)
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            // Passes the SharedConfigSetting value on to the dialog. A fresh dialog is made on
            // each click and shown modally.
            this._testsDialog = new EncounterTests(this.SharedConfigSetting);
            this._testsDialog.WorkFlowTestSelectedEvent += new WorkFlowTestSelectedDelegate(WorkFlowTestSelectedHandler);
            this._testsDialog.ShowDialog();
        }
        /// <summary>
        /// Runs while ShowDialog is open. A null test leaves the dialog open and still subscribed.
        /// Otherwise the handler stores the test, unsubscribes with an equal delegate, and calls
        /// Close, which ends ShowDialog.
        /// </summary>
        private void WorkFlowTestSelectedHandler(object sender, WorkFlowTestEventArgs e)
        {
            string traceEntry = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(traceEntry);

            if (e.CurrentWorkFlowTest != null)
            {
                this._workflowTest = e.CurrentWorkFlowTest;
                this.DeviceConfigProfile.WorkflowTest = _workflowTest;
                this._testsDialog.WorkFlowTestSelectedEvent -= new WorkFlowTestSelectedDelegate(WorkFlowTestSelectedHandler);
                this._testsDialog.Close();
            }
            return;
        }

        private void DisplayandGetOpenFolder()
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            FolderBrowserDialog chooseDir = new FolderBrowserDialog();
            chooseDir.ShowNewFolderButton = true;
            // Cancel leaves both the path and ValidationError untouched. OK stores the selected
            // path and empties ValidationError.
            if (chooseDir.ShowDialog() == DialogResult.OK)
            {
                this.DeviceConfigProfile.FolderPath = chooseDir.SelectedPath;
                this.DeviceConfigProfile.ValidationError = string.Empty;
            }
        }
    }
}
