/*
 * Code-behind for a WPF profile editor. InitializeProfile binds the current profile as DataContext
 * and shows or hides the folder and test pickers, the base and device grids and the filter rule
 * list by the profile's ProfileType and ContentSourceType. The IsReadOnly and
 * AreUserItemsDisplayed setters run their display helpers at once, so a change reaches the
 * controls with no further call. Set CurrentProfile before calling InitializeProfile. The folder
 * picker and test dialog then write the chosen path or workflow test straight into that profile,
 * cast as DeviceConfigProfile, and the filter button opens a FilterBuilder on it.
 */
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using log4net;


namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucConfigProfile.xaml
    /// </summary>
    public partial class ucConfigProfile : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Named by the class's short name. Most methods log a "Method Class.Name called." line on
        /// entry, built by reflection.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(ucConfigProfile).Name);
        /// <summary>
        /// Handed to the EncounterTests dialog when a test is picked. It is set by the two-argument
        /// constructor or by the SharedConfigSettings property.
        /// </summary>
        private RENVAREX.EvveTix.BridgeShared.ConfigSettings.SharedConfigSettings _sharedConfigSettings = null;
        private ConfigSettings _extConfigSettings = null;
        /// <summary>
        /// Backing field for CurrentProfile. InitializeProfile binds this object as DataContext,
        /// and the folder and test pickers edit it in place.
        /// </summary>
        private ConfigProfileBase _profile = null;
        private bool _isReadOnly = false;
        private bool _userItemsDisplayed = false;
        /// <summary>
        /// Kept in a field so the selection handler can unsubscribe from this dialog and close it.
        /// </summary>
        private EncounterTests _testsDialog = null;
        private WorkflowTest _workflowTest = null;
        public RENVAREX.EvveTix.BridgeShared.ConfigSettings.SharedConfigSettings SharedConfigSettings
        {
            get { return _sharedConfigSettings; }
            set { this._sharedConfigSettings = value; }
        }
        public ConfigSettings ExtensionConfigSettings
        {
            get { return _extConfigSettings; }
            set { this._extConfigSettings = value; }
        }
        /// <summary>
        /// Starts true, but the expander only follows it once the setter runs. The setter reaches
        /// xprProfileDetails, so assign it only after InitializeComponent.
        /// </summary>
        private bool _detailsExpanded = true;
        public bool DetailsExpanded
        {
            get { return _detailsExpanded; }
            set
            {
                _detailsExpanded = value;
                xprProfileDetails.IsExpanded = _detailsExpanded;
            }
        }
        /// <summary>
        /// Setting true at once locks the text boxes and hides the pickers and check boxes. Setting
        /// false also runs the helper, which then leaves every control as it is.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                this._isReadOnly = value;
                DisplayReadOnlyItems();
            }

        }
        /// <summary>
        /// Shows or hides grdBaseProfileItems at once. InitializeProfile makes that grid visible
        /// again for a USER profile.
        /// </summary>
        public bool AreUserItemsDisplayed
        {
            get { return _userItemsDisplayed; }
            set
            {
                _userItemsDisplayed = value;
                DisplayUserProfileItems();
            }
        }
        /// <summary>
        /// A plain field; assigning a profile changes no control until InitializeProfile runs.
        /// </summary>
        public ConfigProfileBase CurrentProfile
        {
            get { return this._profile; }
            set
            {
                this._profile = value;
            }
        }
        public ucConfigProfile()
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            InitializeComponent();

            return;
        }
        public ucConfigProfile(SharedConfigSettings sharedConfigSettings, bool areUserItemsDisplayed)
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            InitializeComponent();

            this.SharedConfigSettings = sharedConfigSettings;
            // Set after InitializeComponent because its setter touches grdBaseProfileItems, which
            // does not exist before then.
            this.AreUserItemsDisplayed = areUserItemsDisplayed;
            return;
        }
        public void InitializeProfile()
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";

            _Logger.Info(traceEntry);
            try
            {
                // A null profile clears the DataContext so bindings show nothing. Any other
                // profile is bound and drives the visibility below.
                if (this.CurrentProfile != null)
                {
                    // Both branches bind the same object. The cast only gives it the
                    // DeviceConfigProfile type, and the bindings see no difference.
                    if (this.CurrentProfile is DeviceConfigProfile)
                    {
                        DeviceConfigProfile devConfigProfile = (DeviceConfigProfile)this.CurrentProfile;
                        this.DataContext = devConfigProfile;
                    }
                    else
                    {
                        this.DataContext = this.CurrentProfile;
                    }

                    // Only USER profiles get the folder and test pickers and the
                    // filter list. Other types hide the pickers and device grid but leave
                    // grdBaseProfileItems as it was.
                    if (this.CurrentProfile.ProfileType.Equals(ProfileType.USER))
                    {
                        this.btnExploreFolders.Visibility = System.Windows.Visibility.Visible;
                        this.btnSelectTest.Visibility = System.Windows.Visibility.Visible;
                        this.grdBaseProfileItems.Visibility = System.Windows.Visibility.Visible;

                        this.lstvwFilterRules.ItemsSource = this.CurrentProfile.FilterRules;
                        
                        // Example: a USER profile with ContentSourceType DEVICE shows the device
                        // grid, while a USER profile of another source leaves that grid in
                        // whatever state it had.
                        if(this.CurrentProfile.ContentSourceType.Equals(ContentSourceType.DEVICE))
                        { 
                            this.grdDeviceProfileItems.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else
                    {
                        this.btnExploreFolders.Visibility = System.Windows.Visibility.Hidden;
                        this.btnSelectTest.Visibility = System.Windows.Visibility.Hidden;
                        this.grdDeviceProfileItems.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // A read-only profile keeps its pickers hidden whatever its type.
                    DisplayReadOnlyItems();
                }
                else
                {
                    this.DataContext = null;
                }
            }
            catch (Exception ex)
            {
                // The message reads like "ucConfigProfile.InitializeProfile exception:
                // Source-Message", and the original exception is kept as InnerException, so
                // callers must catch the wrapper.
                traceEntry = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(traceEntry);

                throw new Exception(traceEntry, ex);
            }
            return;
        }
        /// <summary>
        /// Touches only grdBaseProfileItems; the pickers and the device grid are left to
        /// InitializeProfile.
        /// </summary>
        private void DisplayUserProfileItems()
        {
            if (this.AreUserItemsDisplayed)
            {
                this.grdBaseProfileItems.Visibility = Visibility.Visible;
            }
            else
            {
                this.grdBaseProfileItems.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Works one way: when IsReadOnly is true it locks the fields and hides btnExploreFolders,
        /// btnSelectTest, chkEnabled and chkDelete, and when it is false it does nothing.
        /// InitializeProfile calls it last, so it overrides the USER branch that just made the
        /// pickers visible.
        /// </summary>
        private void DisplayReadOnlyItems()
        {
            if (this.IsReadOnly)
            {
                this.tbName.IsReadOnly = true;
                this.tbNotes.IsReadOnly = true;
                this.tbWatchedFolder.IsReadOnly = true;
                this.btnExploreFolders.Visibility = Visibility.Hidden;
                this.chkEnabled.Visibility = Visibility.Hidden;
                this.chkDelete.Visibility = Visibility.Hidden;
                this.tbMasterTestId.IsReadOnly = true;
                this.btnSelectTest.Visibility = Visibility.Hidden;
                this.tbTestName.IsReadOnly = true;
                this.txtManufacturer.IsReadOnly = true;
                this.txtDeviceId.IsReadOnly = true;
                this.txtMetadataParser.IsReadOnly = true;
                this.txtMetadataRegex.IsReadOnly = true;
                this.txtMetadataSeparator.IsReadOnly = true;
            }
        }
        private void btnExploreFolders_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayandGetOpenFolder();
        }
        private void DisplayandGetOpenFolder()
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            // CurrentProfile must be a DeviceConfigProfile here, because the path is written
            // through a cast to that type. The Windows Forms dialog blocks until the user closes
            // it.
            FolderBrowserDialog chooseDir = new FolderBrowserDialog();
            chooseDir.ShowNewFolderButton = true;
            // Stores the chosen folder and clears the profile's validation error only when the user
            // confirms the dialog. Cancel leaves both untouched.
            if (chooseDir.ShowDialog() == DialogResult.OK)
            {
                ((DeviceConfigProfile)this.CurrentProfile).FolderPath = chooseDir.SelectedPath;
                this.CurrentProfile.ValidationError = string.Empty;
            }
        }

        private void SelectEncounterWorkFlowTest_Click(object sender, RoutedEventArgs e)
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            // A new dialog is made on each click and shown modally. The selection handler runs
            // while ShowDialog is still open and closes it.
            this._testsDialog = new EncounterTests(_sharedConfigSettings);
            this._testsDialog.WorkFlowTestSelectedEvent += new WorkFlowTestSelectedDelegate(WorkflowTestChangedEvent);
            this._testsDialog.ShowDialog();
        }
        /// <summary>
        /// A null test keeps the dialog open and the subscription in place, so the user can pick
        /// again. A real test is stored on the profile, then the handler unsubscribes and closes
        /// the dialog, which returns ShowDialog.
        /// </summary>
        private void WorkflowTestChangedEvent(object sender, WorkFlowTestEventArgs e)
        {
            string traceEntry = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(traceEntry);

            if (e.CurrentWorkFlowTest != null)
            {
                this._workflowTest = e.CurrentWorkFlowTest;
                this.CurrentProfile = this._profile;
                ((DeviceConfigProfile)this.CurrentProfile).WorkflowTest = this._workflowTest;
                // Removing with a fresh delegate works because delegates compare equal by target
                // and method.
                this._testsDialog.WorkFlowTestSelectedEvent -= new WorkFlowTestSelectedDelegate(WorkflowTestChangedEvent);
                this._testsDialog.Close();
            }
            return;
        }
        private void ProfileEnabled_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void DeleteAfterUpload_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btnFilterRules_Click(object sender, RoutedEventArgs e)
        {
            // Show is modeless, so this returns at once. The builder gets the live profile, the
            // same object whose FilterRules the list displays.
            FilterBuilder filterBuilder = new FilterBuilder(this.CurrentProfile);
            filterBuilder.Show();

        }
    }
}
