/*
 * Lists every configuration profile in a WPF user control, with Add, Details and Delete actions.
 * Its DataContext is the profile collection, and the host sets SharedConfigSetting and
 * ExtensionConfigSettings after construction. Add opens a modeless CreateUserProfileWizard whose
 * event handler adds the resulting profile. Details opens a modal ProfileDetails window, and
 * Delete removes the clicked row's profile after a confirmation. All changes touch only the
 * in-memory collection; nothing here saves them.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using log4net;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucAllProfilesList.xaml
    /// </summary>
    public partial class ucAllProfilesList : UserControl
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(ucAllProfilesList).Name);

        /// <summary>
        /// Registered with Inherits, so descendant elements that carry the same property can pick
        /// up its value; the default is null until the host assigns it.
        /// </summary>
        public static readonly DependencyProperty SharedConfigSettingProperty =
            DependencyProperty.Register("SharedConfigSetting", typeof(SharedConfigSettings), typeof(ucAllProfilesList),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public SharedConfigSettings SharedConfigSetting
        {
            get { return (SharedConfigSettings)GetValue(SharedConfigSettingProperty); }
            set { SetValue(SharedConfigSettingProperty, value); }
        }

        /// <summary>
        /// The registered name is ExtensionConfigSetting, singular, while code here uses the
        /// ExtensionConfigSettings wrapper; bindings by name must use the registered one.
        /// </summary>
        public static readonly DependencyProperty ExtensionConfigSettingProperty =
                                   DependencyProperty.Register("ExtensionConfigSetting", typeof(ConfigSettings), typeof(ucAllProfilesList),
                                                               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public ConfigSettings ExtensionConfigSettings
        {
            get { return (ConfigSettings)GetValue(ExtensionConfigSettingProperty); }
            set { SetValue(ExtensionConfigSettingProperty, value); }
        }

        /// <summary>
        /// Only the most recent wizard is kept here; the handler closes whichever wizard raised the
        /// event.
        /// </summary>
        CreateUserProfileWizard _wizard;

        /// <summary>
        /// Initializes a new instance of the <see cref="ucAllProfilesList"/> class.
        /// </summary>
        public ucAllProfilesList()
        {
            string logMsg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                            MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            // Both settings properties are still null at this point; handlers that use them assume
            // the host has assigned them before any button is clicked.
            InitializeComponent();
        }

        private void AddProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string logMsg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                            MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            e.CanExecute = true;
        }

        private void AddProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string logMsg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                            MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            try
            {

                // Unlike the window's Add command, this does not save settings first. It passes
                // whatever ExtensionConfigSettings holds at click time, which is null if the host
                // never set it.
                _wizard = new CreateUserProfileWizard(ExtensionConfigSettings);
                _wizard.ProfileCreatedEvent += Wizard_ProfileCreatedEvent;

                // Modeless: this handler returns at once and the profile is added later in
                // Wizard_ProfileCreatedEvent.
                _wizard.Show();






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
                    // A fresh WorkflowTest gives the blank profile a non-null test object, so code
                    // that reads WorkflowTest on it does not meet null.
                    blankProfile.WorkflowTest = new WorkflowTest();

                    //Add to list
                    ExtensionConfigSettings.UserConfigProfilesManager.ConfigProfiles.Add(blankProfile);

                }

                if (e.CurrentStatus == ProfileEventArgs.ProfileStatus.CREATED && e.CurrentProfile != null)
                {

                    //add new profile to list in config
                    ExtensionConfigSettings.UserConfigProfilesManager.ConfigProfiles.Add(e.CurrentProfile);
                }


                if (sender != null)
                {
                    // The sender is closed rather than _wizard, so the wizard that raised the
                    // event closes even if a newer one has since replaced the field.
                    sender.Close();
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


        private void Details_Click(object sender, RoutedEventArgs e)
        {
            string logMsg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                           MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            // Details and Delete act on the row whose button was clicked: the button's DataContext
            // is that row's profile.
            ConfigProfileBase detailsProfile = ((FrameworkElement)sender).DataContext as ConfigProfileBase;
            // The as-cast gives null for a DataContext that is not a profile, and the click is
            // then ignored; a sender that is not a FrameworkElement would throw on the cast above.
            if (detailsProfile != null)
            {
                ProfileDetails detailsWindow = new ProfileDetails(detailsProfile, SharedConfigSetting, this.ExtensionConfigSettings);
                // ShowDialog blocks until the details window closes, so only one details window
                // can be open from this list at a time.
                detailsWindow.ShowDialog();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            string logMsg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." +
                           MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            ConfigProfileBase deleteProfile = ((FrameworkElement)sender).DataContext as ConfigProfileBase;
            if (deleteProfile != null)
            {
                // The default button is No, so pressing Enter in the confirmation keeps the
                // profile.
                if (MessageBox.Show("Are you sure you want to delete the profile named " +
                                      deleteProfile.Name + "?", "Confirm Deletion",
                                   MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Removes the profile only from the in-memory collection; it stays in stored
                    // settings until something calls SaveSettings.
                    this.ExtensionConfigSettings.UserConfigProfilesManager.ConfigProfiles.Remove(deleteProfile);
                }
            }
        }
    }
}
