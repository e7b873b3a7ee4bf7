/*
 * Runs a WPF window for managing the extension's configuration profiles, and is created with the
 * shared settings, the extension's own settings and a runtime context. The constructor first
 * checks that a valid device setting is selected and shows problems in tbStatusText. It then picks
 * a mode from the runtime action: in Send mode it finds or creates a profile for the passed
 * folder. The profile collection is the DataContext of both the window and the embedded
 * ucAllProfilesList, so both work on the same list. Adding a profile goes through a modeless
 * CreateUserProfileWizard whose ProfileCreatedEvent adds the result. Saving prompts to enable
 * profiles, then saves, calls SystemHelper.MainRestart and closes.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SystemManager;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// On-screen configuration window for managing the extension's configuration profiles.
    /// </summary>
    public partial class ExtensionConfig : Window, IOnScreenConfig
    {
        /// <summary>
        /// Logger named by the class's short name; it is shared by every instance of the window.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(ExtensionConfig).Name);

        //App settings used to correlate this extensions settings back to Source AE [not DICOM Ae] **DO NOT REMOVE**
        private SharedConfigSettings _sharedConfigSettings;
        public SharedConfigSettings SharedConfigSetting
        {
            get { return _sharedConfigSettings; }
            set { _sharedConfigSettings = value; }
        }

        /// <summary>
        /// Read by DetermineCurrentConfigMode for the action type and the "Folder" argument; the
        /// constructor must assign it before that call.
        /// </summary>
        private AppExtRuntimeContext _runtimeContext;
        private ConfigManager _configManager;

        public ConfigManager ConfigManager
        {
            get { return _configManager; }
            set { _configManager = value; }
        }

        //Custom settings
        ConfigSettings _extConfigSettings;

        /// <summary>
        /// Created only when HasValidPrerequisites returns true, so it stays null when the device
        /// settings are missing or invalid.
        /// </summary>
        private TestManager _testManager;
        /// <summary>
        /// The profile most recently matched or created, either by DetermineCurrentConfigMode in
        /// Send mode or by the wizard handler; RequiredFieldsArePopulated checks this one.
        /// </summary>
        private ConfigProfileBase _userProfile;
        /// <summary>
        /// The wizard opened most recently from this window; each Add command replaces it, and the
        /// handler closes whichever one this field holds.
        /// </summary>
        private CreateUserProfileWizard _wizard;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionConfig"/> class.
        /// </summary>
        /// <param name="sharedConfigSettings">The shared configuration settings.</param>
        /// <param name="extConfigSettings">The ext configuration settings.</param>
        /// <param name="runtimeContext">The runtime context.</param>
        /// <exception cref="Exception"></exception>
        public ExtensionConfig(SharedConfigSettings sharedConfigSettings, ConfigSettings extConfigSettings, AppExtRuntimeContext runtimeContext)
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            try
            {

                // Must run before anything else here, because HasValidPrerequisites and
                // DetermineCurrentConfigMode write to tbStatusText and ucAllProfilesList, which
                // exist only after the XAML is loaded.
                InitializeComponent();


                _sharedConfigSettings = sharedConfigSettings;
                _extConfigSettings = extConfigSettings;
                _runtimeContext = runtimeContext;
                // The fields must be assigned first because the check reads _sharedConfigSettings.
                // A failed check does not stop construction: the window still opens, only without
                // a TestManager.
                if (HasValidPrerequisites())
                {
                    _testManager = new TestManager(_sharedConfigSettings);
                }

                // Reads the parameter, not the field, though both refer to the same object; a null
                // extConfigSettings throws here, and the catch below logs and rethrows it.
                DataContext = extConfigSettings.UserConfigProfilesManager.ConfigProfiles;

                // Runs after the prerequisite check, so for None, Config and Send it replaces any
                // error text in tbStatusText, while a style set by DisplayErrorOnScreen stays.
                DetermineCurrentConfigMode();

                //initialize the device and validation controls
                ucAllProfilesList.SharedConfigSetting = _sharedConfigSettings;
                ucAllProfilesList.ExtensionConfigSettings = _extConfigSettings;
                // The same collection as the window's DataContext, so a profile that
                // DetermineCurrentConfigMode or a wizard adds shows in the list as well.
                ucAllProfilesList.DataContext =
                                        extConfigSettings.UserConfigProfilesManager.ConfigProfiles;

            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                        MethodBase.GetCurrentMethod().ReflectedType.Name,
                                        MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                // The rethrow leaves the window unconstructed, so the caller receives the
                // exception after it is logged.
                throw;
            }
        }


      
        /// <summary>
        /// Appends the device problems found to a base message and shows it in the status text
        /// when the shared settings and their service manager exist and the selected device
        /// setting is missing or not valid. An exception is logged, shown, then rethrown to the
        /// caller.
        /// </summary>
        private bool HasValidPrerequisites()
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            // Stays false unless the selected device setting exists and its status is VALID.
            bool results = false;
            // Base text; the branches below append one or two more lines, and the catch block
            // shows whatever had been built by the time an exception occurred.
            string errorMsg = "Error: The Device Interface settings are not valid, close this window and check the Settings. \n";

            try
            {

                // When the shared settings or their service manager are null, the method returns
                // false and no message is logged or displayed.
                bool hasSettings = _sharedConfigSettings != null &&
                                   this._sharedConfigSettings.UserServiceSettingsManager != null;

                if (hasSettings)
                {
                    if (_sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting == null)
                    {
                        errorMsg += "The RevIntegrator (Device) settings have not been created.\n";
                    }
                    else if (_sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.ValidationStatusType != ValidationStatusTypes.VALID)
                    {
                        errorMsg += "The existing RevIntegrator (Device) settings are invalid and must be updated.\n";
                        // The device setting's own ValidationMessage goes after the fixed text, so
                        // the user sees the specific reason.
                        errorMsg += _sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.ValidationMessage + "\n";
                    }
                    else
                    {
                        results = true;
                    }

                    // Both failing branches reach this point, so the warning and the on-screen
                    // message are written once, whichever branch failed.
                    if (!results)
                    {
                        _Logger.Warn(errorMsg);
                        DisplayErrorOnScreen(errorMsg);
                    }


                }


            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                                     MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                     MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);

                _Logger.Warn(errorMsg);
                DisplayErrorOnScreen(errorMsg);

                throw;
            }


            return results;

        }

        private void DisplayErrorOnScreen(string errorMsg)
        {
            // FindResource throws if no resource has this key; the null check only covers a
            // resource that exists but is not a Style. If no Style is found, the text is still
            // written in the current style.
            var style = this.FindResource("TextBlockErrorStyle") as Style;
            if (style != null)
            {
                this.tbStatusText.Style = style;
            }
            this.tbStatusText.Text = errorMsg;
        }
    

        private void DetermineCurrentConfigMode()
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            bool matchFound = false;

            try
            {

                // None and Config show the same instructions. Send looks up or creates a profile
                // for the folder. Any other action type leaves tbStatusText as it was.
                switch (_runtimeContext.CurrentActionType)
                {
                    case AppExtRuntimeContext.ActionTypes.None:
                    case AppExtRuntimeContext.ActionTypes.Config:
                        this.tbStatusText.Text = "Use the screen below to manage Configuration Profiles.";
                        break;

                    case AppExtRuntimeContext.ActionTypes.Send:
                        // Text is assigned here and later lines append to it, so the message
                        // builds up across the folder, match and no-match steps.
                        this.tbStatusText.Text = "Folder config mode \n";

                        string folderLocation = string.Empty;
                        // If there is no "Folder" argument, no folder line is shown, but the
                        // lookup and the profile creation below still run with whatever
                        // folderLocation holds.
                        if (_runtimeContext.RunTimeArguments.TryGetValue("Folder", out folderLocation))
                        {
                            this.tbStatusText.Text += string.Format("Folder is {0} \n", folderLocation);
                        }

                        // The search looks at every device profile, enabled or not, as SendFolder
                        // does before it asks for configuration, and finds none in an empty list.
                        _userProfile = _extConfigSettings.UserConfigProfilesManager.FindProfileByFolderPath(folderLocation);

                        if (_userProfile != null)
                        {
                            matchFound = true;
                            this.tbStatusText.Text += string.Format("Match found: profile {0}", _userProfile.Name);
                        }

                        if (!matchFound)
                        {
                            // A blank profile, as the wizard's "No template" choice makes, for the
                            // folder.
                            DeviceConfigProfile folderProfile = new DeviceConfigProfile();
                            // Unlike the wizard's blank profile, this one gets no ProfileType or
                            // ContentSourceType here, only a name, the folder and a fresh
                            // WorkflowTest.
                            folderProfile.Name = "New blank profile";
                            folderProfile.FolderPath = folderLocation;
                            folderProfile.WorkflowTest = new WorkflowTest();
                            _userProfile = folderProfile;
                            // Added to the shared collection but not saved; it is persisted only
                            // when SaveUserProfile_Executed or a later Add calls SaveSettings.
                            _extConfigSettings.UserConfigProfilesManager.ConfigProfiles.Add(folderProfile);
                            this.tbStatusText.Text += "No Match found, created new Configuration Profile.\n";
                        }
                        break;

                    default:
                        break;
                }



            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                                     MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                     MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                throw;
            }
        }

        private void PromptforEnablingProfiles()
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);



            try
            {

                // Only DeviceConfigProfile entries that are disabled and have a non-empty
                // FolderPath get a prompt, one Yes/No box each; answering No leaves the profile
                // disabled. For example, three disabled device profiles, one of them with no
                // folder, produce two prompts.
                foreach (ConfigProfileBase profile in this._extConfigSettings.UserConfigProfilesManager.ConfigProfiles)
                {
                    if (profile is DeviceConfigProfile)
                    {
                        DeviceConfigProfile deviceProfile = (DeviceConfigProfile)profile;

                        if (!deviceProfile.IsEnabled && !string.IsNullOrEmpty(deviceProfile.FolderPath))
                        {
                            // logMsg is reused here as the prompt text, not as a log entry.
                            logMsg = string.Format("Would you like to enable the Profile called {0}?", deviceProfile.Name);
                            if (MessageBox.Show(logMsg, "Enable Profile", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                // This changes only the profile in memory; the caller's
                                // SaveSettings that follows is what persists it.
                                deviceProfile.IsEnabled = true;
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                                     MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                     MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                throw;
            }
        }

        private void AddProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, so Add can be used whatever state the window is in.
            e.CanExecute = true;
        }

        private void AddProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                             MethodBase.GetCurrentMethod().ReflectedType.Name,
                                             MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            try
            {
                //save current settings
                _extConfigSettings.SaveSettings();

                _wizard = new CreateUserProfileWizard(_extConfigSettings);
                _wizard.ProfileCreatedEvent += Wizard_ProfileCreatedEvent;

                // Show is modeless, so the method returns at once and the status text below is set
                // before any profile exists; the profile arrives later through
                // Wizard_ProfileCreatedEvent.
                _wizard.Show();

                this.tbStatusText.Text = "Manage Configuration Profiles.";

            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                                     MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                     MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                throw;
            }
        }

        /// <summary>
        /// NONCREATED adds a blank device profile and CREATED adds the wizard's profile when it is
        /// not null. For any other status, or CREATED with a null profile, nothing is added, but
        /// the status text is still set and the wizard is closed.
        /// </summary>
        private void Wizard_ProfileCreatedEvent(CreateUserProfileWizard sender, ProfileEventArgs e)
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);


            try
            {
                //Create a new Profile
                if (e.CurrentStatus == ProfileEventArgs.ProfileStatus.NONCREATED)
                {
                    //Create a nameless Profile


                    DeviceConfigProfile blankProfile = new DeviceConfigProfile();
                    blankProfile.Name = "New blank profile";
                    blankProfile.ProfileType = ProfileType.USER;
                    blankProfile.ContentSourceType = ContentSourceType.DEVICE;
                    blankProfile.WorkflowTest = new WorkflowTest();
                    // Kept in _userProfile so that RequiredFieldsArePopulated checks the profile
                    // just created.
                    _userProfile = blankProfile;

                    //Add to list
                    _extConfigSettings.UserConfigProfilesManager.ConfigProfiles.Add(blankProfile);

                }

                if (e.CurrentStatus == ProfileEventArgs.ProfileStatus.CREATED && e.CurrentProfile != null)
                {
                    _userProfile = e.CurrentProfile;
                    //add new profile to list in config
                    _extConfigSettings.UserConfigProfilesManager.ConfigProfiles.Add(_userProfile);
                }

                this.tbStatusText.Text = "Edit the new Configuration Profile below.";

                // Closes the wizard stored in _wizard, the one most recently opened from this
                // window, rather than the sender.
                if (_wizard != null)
                {
                    _wizard.Close();
                }


            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                                     MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                     MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                throw;
            }
        }

        private void SaveUserProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; RequiredFieldsArePopulated is not consulted.
            e.CanExecute = true;
        }

        private void SaveUserProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                             MethodBase.GetCurrentMethod().ReflectedType.Name,
                                             MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            try
            {

                // Steps run in this order: prompt, save, restart, close. Enabling choices are
                // therefore set before the save, and if any step throws, the later steps are
                // skipped and the window stays open.
                PromptforEnablingProfiles();



                //SaveSettings 
                _extConfigSettings.SaveSettings();

                //Restart 
                SystemHelper.MainRestart();


                Close();
            }
            catch (Exception ex)
            {
                logMsg = string.Format("{0}.{1} exception: {2}-{3}",
                                                     MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                     MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(logMsg);
                throw;
            }
        }


        private bool RequiredFieldsArePopulated()
        {
            bool results = false;

            // True only for a DeviceConfigProfile that has a non-empty Name and FolderPath and a
            // WorkflowTest.MasterId above zero. A folder-mode profile with a MasterId of 0
            // therefore returns false.
            if (_userProfile != null && _userProfile is DeviceConfigProfile)
            {
                DeviceConfigProfile deviceProfile = (DeviceConfigProfile)_userProfile;

                if (!string.IsNullOrEmpty(deviceProfile.Name) &&
                    !string.IsNullOrEmpty(deviceProfile.FolderPath) &&
                    deviceProfile.WorkflowTest.MasterId > 0)
                {
                    results = true;
                }
            }

            return results;
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            // Closes without calling SaveSettings or MainRestart, so nothing this method does
            // persists the in-memory profile changes.
            Close();
        }

        /// <summary>
        /// Initializes the specified configuration manager.
        /// </summary>
        /// <param name="configManager">The configuration manager.</param>
        public void Initialize(ConfigManager configManager)
        {

            string logMsg = string.Format("Method {0}.{1} called.",
                                            MethodBase.GetCurrentMethod().ReflectedType.Name,
                                            MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            // Only stores the manager through the public property; nothing else in this class
            // reads it.
            ConfigManager = configManager;
        }
    }
}
