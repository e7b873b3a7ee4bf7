/*
 * Opens a window whose DataContext is one profile and reveals the detail panel that matches the
 * profile's concrete type.
 */
using System.Reflection;
using System.Windows;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Shows one profile for editing: its common fields, then its device or general details. The
    /// edits go straight to the profile; they are kept when the configuration window saves.
    /// </summary>
    public partial class ProfileDetails : Window
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(ProfileDetails).Name);

        public ProfileDetails(ConfigProfileBase profile, SharedConfigSettings sharedConfigSettings, ConfigSettings extensionConfigSettings)
        {
            string logMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMsg);

            InitializeComponent();

            this.Title = "Profile Details: " + profile.Name;
            // Bindings edit this same object, so nothing is copied back on close.
            this.DataContext = profile;

            // The device check comes first. A profile of neither type shows only the common
            // fields.
            if (profile is DeviceConfigProfile)
            {
                // Only the device panel receives the settings and the typed profile; the general
                // panel relies on the inherited DataContext.
                ucDeviceProfileDetails.SharedConfigSetting = sharedConfigSettings;
                ucDeviceProfileDetails.ExtensionConfigSettings = extensionConfigSettings;
                ucDeviceProfileDetails.DeviceConfigProfile = (DeviceConfigProfile)profile;
                ucDeviceProfileDetails.Visibility = Visibility.Visible;
            }
            else if (profile is GeneralConfigProfile)
            {
                ucGeneralProfileDetails.Visibility = Visibility.Visible;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing reverts nothing, because edits already live in the profile.
            Close();
        }
    }
}
