using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Interaction logic for PrepareFilesForUpload.xaml.cs
    /// </summary>
    public partial class PrepareFilesForUpload : Window
    {
        /* Log4Net logger as per standards */
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PrepareFilesForUpload).Name);

        /* The configuration settings */
        private SharedConfigSettings _sharedConfigSettings;
        private ConfigSettings _extConfigSettings;
        private AppExtRuntimeContext _runtimeContext;

        /* Declare/initialize the device profile uploader */
        private DeviceProfileUploader _deviceProfileUploader;

        /* Selected patient encounter in the Patient List UC */
        private encounterBasic _patientEncounter;
        public encounterBasic PatientEncounter { get { return _patientEncounter; } set { _patientEncounter = value; } }

        #region Constructor
        /// <summary>
        /// PrepareFilesForUpload constructor
        /// </summary>
        /// <param name="sharedConfigSettings">The shared config settings</param>
        /// <param name="extensionConfigSettings">The extension config settings</param>
        /// <param name="runtimeContext">The extensions runtime context</param>
        /// <param name="deviceProfileUploader">The device profile uploader</param>
        public PrepareFilesForUpload(SharedConfigSettings sharedConfigSettings, ConfigSettings extensionConfigSettings, AppExtRuntimeContext runtimeContext, DeviceProfileUploader deviceProfileUploader)
        {
            string message = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called."; _Logger.Info(message);

            //If in design mode dont load this as the SharedConfigSettings collection object wont be passed by the parent and it will cause the component to crash
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) { return; }

            _sharedConfigSettings = sharedConfigSettings;
            _extConfigSettings = extensionConfigSettings;
            _runtimeContext = runtimeContext;
            _deviceProfileUploader = deviceProfileUploader;

            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // the uploader from the start.
            this.DataContext = _deviceProfileUploader;

            InitializeComponent();
            // This must follow InitializeComponent, because ucPatientList and ucFileList come from
            // the XAML.
            PopulateUserControls();
        }
        #endregion


        /* METHODS */
        #region Methods
        /// <summary>
        /// Method to populate the patient list and files list user controls
        /// </summary>
        private void PopulateUserControls()
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called."; _Logger.Info(message);

            ucPatientList.SharedConfigSettings = _sharedConfigSettings;
            ucPatientList.ExtensionConfigSettings = _extConfigSettings;
            ucPatientList.AppExtRuntimeContext = _runtimeContext;
            // The handler is attached before Initialize, so an encounter selected during
            // Initialize is still captured.
            ucPatientList.PatientEncounterSelected += UcPatientList_PatientEncounterSelected;
            ucPatientList.Initialize();

            ucFileList.SharedConfigSettings = _sharedConfigSettings;
            ucFileList.ExtensionConfigSettings = _extConfigSettings;
            ucFileList.AppExtRuntimeContext = _runtimeContext;
            // Each list gets its settings before its own Initialize call, which runs against them.
            ucFileList.DeviceProfileUploader = _deviceProfileUploader;
            ucFileList.Initialize();
        }
        #endregion


        /* EVENT HANDLERS */
        #region Event Handlers

        /// <summary>
        /// Stores the patient encounter selected in the patient list
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="args">the patient encounter event arguments</param>      
        private void UcPatientList_PatientEncounterSelected(object sender, PatientEncounterEventArgs args)
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called."; _Logger.Info(message);

            if (args.Encounter != null)
            {
                // The property and the field point to the same storage, so both branches update
                // one value.
                PatientEncounter = args.Encounter;
            }
            else
            {
                // A null selection clears any earlier encounter, so a stale one is not kept.
                _patientEncounter = null;
                message = "No patient encounter was selected."; _Logger.Warn(message);
            }
        }

        /// <summary>
        /// Window close button click event. Gives user prompt to confirm close app extension window and closes it if confirmed
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the runtime event arguments</param>        
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called."; _Logger.Info(message);
            // The default button is No, so pressing Enter does not close the window.
            if (MessageBox.Show("Are you sure you want to close this window and extension?", "Confirm Close",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Close();
            }
        }

        /// <summary>
        /// Event handler for the logout button (only visible when using the evvetix app instead of the PRIROREL app)
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the runtime event arguments</param>
        private void BtnLogout_Click(object sender, RoutedEventArgs e)
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called."; _Logger.Info(message);
            // DisplayManager is not checked for null here; logout goes through the uploader's
            // display manager.
            _deviceProfileUploader.DisplayManager.SessionLogout();
        }
        #endregion

    }
}
