using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
// Log4Net Logging
using log4net;
using RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Logic for CreateUserProfileWizard.xaml
    /// </summary>
    public partial class CreateUserProfileWizard : Window
    {
        #region class variables
        /// <summary>
        /// The logger name is the short class name, so log entries show "CreateUserProfileWizard"
        /// without its namespace.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(CreateUserProfileWizard).Name);
        private ConfigSettings _extSettings;
        #endregion class variables

        #region delegates
        public delegate void ProfileCreatedDelegate(CreateUserProfileWizard sender, ProfileEventArgs e);
        #endregion delegates

        #region events
        public event ProfileCreatedDelegate ProfileCreatedEvent;
        #endregion events

        #region constructors
        /// <summary>
        /// This wizard Window is used for the user to create a new User Upload Profile based on or not based on a System Profile.
        /// </summary>
        /// <param name="extSettings"></param>
        public CreateUserProfileWizard(ConfigSettings extSettings)
        {
            _Logger.Info(string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            _extSettings = extSettings;
            InitializeComponent();

            // Configure the However you want to create the new profile usercontrol with the current System Profiles.
            ucSystemProfile.SystemProfiles = _extSettings.SystemConfigProfilesManager.ConfigProfiles;
            // Setting this in code raises rdDevice_Checked, which makes the profile list visible
            // and filters it to device profiles. The next line then runs the same filter again.
            rdDevice.IsChecked = true;
            // This is the default information that is displayed on the control. It can be changed.
            ucSystemProfile.FilterandDisplayProfiles(ProfileType.SYSTEM, ContentSourceType.DEVICE);
        }
        #endregion constructors

        #region methods
        /// <summary>
        /// The wizard never closes itself when Create is clicked. The ProfileCreatedEvent handler
        /// decides what happens next.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            _Logger.Info(string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            ConfigProfileBase copiedProfile = null;
            // With no template chosen, the event carries NONCREATED and a null profile. The
            // receiver is expected to build the profile from scratch.
            if (rdNoTemplate.IsChecked.Value)
            {
                RaiseProfileCreated(new ProfileEventArgs(ProfileEventArgs.ProfileStatus.NONCREATED, copiedProfile));
                return;
            }
            // Create the profile and save it
            copiedProfile = ShallowCopySelectedProfile(ucSystemProfile.CurrentProfile);
            // Send the new created profile back
            RaiseProfileCreated(new ProfileEventArgs(ProfileEventArgs.ProfileStatus.CREATED, copiedProfile));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The delegate is copied first so that a handler unsubscribing between the null check and
        /// the call cannot leave a null invocation.
        /// </summary>
        private void RaiseProfileCreated(ProfileEventArgs e)
        {
            _Logger.Info(string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            ProfileCreatedDelegate handler = ProfileCreatedEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// This handler only collapses the list. Showing it again depends on rdDevice_Checked
        /// running when Device is reselected.
        /// </summary>
        private void rdNoTemplate_Checked(object sender, RoutedEventArgs e)
        {
            _Logger.Info(string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            if (rdNoTemplate.IsChecked.Value == true)
            {
                // Not going to the the show and set of the profile. The profile will be manually changed over in the next screen.
                ucSystemProfile.Visibility = Visibility.Collapsed;
            }
        }

        private void rdDevice_Checked(object sender, RoutedEventArgs e)
        {
            _Logger.Info(string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            if (rdDevice.IsChecked.Value == true)
            {
                // Display Device Config Profile
                ucSystemProfile.Visibility = Visibility.Visible;
                ucSystemProfile.ProfileListName = "Device Profiles:";
                ucSystemProfile.FilterandDisplayProfiles(ProfileType.SYSTEM, ContentSourceType.DEVICE);
            }
        }
        #endregion Methods

        #region helper methods
        /// <summary>
        /// This method creates an new profile from the selected profile.
        /// </summary>
        /// <param name="selectedProfile"></param>
        /// <returns></returns>
        private ConfigProfileBase ShallowCopySelectedProfile(ConfigProfileBase selectedProfile)
        {
            _Logger.Info(string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // Get a type of profile
            if (rdDevice.IsChecked.Value == true)
            {
                // The profile is looked up again by name in the system list, so the copy is taken
                // from the stored system profile and not from the control's instance.
                if (selectedProfile != null && (((selectedProfile as DeviceConfigProfile) != null) || ((selectedProfile.ContentSourceType == ContentSourceType.DEVICE))))
                {
                    // When several device profiles share a name, the first match wins.
                    DeviceConfigProfile systemProfile = ucSystemProfile.SystemProfiles.Where(p => p.ContentSourceType == ContentSourceType.DEVICE && p.Name == selectedProfile.Name).FirstOrDefault() as DeviceConfigProfile;
                    // Copy the information to a new object.
                    if (systemProfile != null)
                    {
                        // The copy is marked USER so it is kept apart from its SYSTEM template.
                        // Properties not assigned below keep the defaults of a new
                        // DeviceConfigProfile.
                        DeviceConfigProfile newProfile = new DeviceConfigProfile();
                        newProfile.ProfileType = ProfileType.USER;
                        newProfile.ContentSourceType = ContentSourceType.DEVICE;
                        newProfile.MetadataParser = systemProfile.MetadataParser;
                        newProfile.MetadataRegex = systemProfile.MetadataRegex;
                        newProfile.MetadataSeparator = systemProfile.MetadataSeparator;
                        newProfile.DeleteAfterUploading = systemProfile.DeleteAfterUploading;
                        newProfile.FilterRules = new ObservableCollection<FilterRuleBase>(systemProfile.FilterRules);
                        // A template named "Scanner A" produces "New copy of Scanner A".
                        newProfile.Name = "New copy of " + systemProfile.Name;
                        newProfile.Notes = systemProfile.Notes;
                        newProfile.DeviceId = systemProfile.DeviceId;
                        newProfile.FolderPath = systemProfile.FolderPath;
                        newProfile.Manufacturer = systemProfile.Manufacturer;
                        newProfile.WorkflowTest = systemProfile.WorkflowTest;
                        // Create a new new user profile copied from the existing one.
                        return newProfile;
                    }
                }
            }
            // This null is returned when Device is not checked, no profile is selected or no system
            // profile matched.
            // btnCreate_Click still raises CREATED with it.
            return null;
        }
        #endregion helper methods
    }
}
