/*
 * Loads an app extension's own configuration control by reflection and wraps the user's changes in
 * a BeginEdit, EndEdit or CancelEdit bracket on ConfigManager.SettingsForEdit. The constructor
 * begins the edit before the control is created, then initializes the control with the same
 * ConfigManager. Save sets _saved only after SaveSettings returns, and Window_Closed reads that
 * flag on every way the window can close.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    /// <summary>
    /// Hosts the extension's own IOnScreenConfig control, which edits ConfigManager.SettingsForEdit.
    /// Save ends the edit and saves the settings; Cancel, or closing the window, cancels the edit.
    /// </summary>
    public partial class AppExtensionConfigWindow : Window
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppExtensionConfigWindow).Name);

        private ConfigManager _configManager;
        /// <summary>
        /// Stays false when EndEdit or SaveSettings throws, so a window closed after a failed save
        /// still gets CancelEdit in Window_Closed.
        /// </summary>
        private bool _saved;

        public AppExtensionConfigWindow(ConfigManager configManager)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            InitializeComponent();

            _configManager = configManager;
            this.Title = configManager.AppExtInfo.TitleName;
            this.tbTitle.Text = configManager.AppExtInfo.TitleName;

            if (_configManager.SettingsForEdit != null)
            {
                // This runs before the control is created, so any change the control makes, even
                // inside Initialize, happens after BeginEdit.
                _configManager.SettingsForEdit.BeginEdit();
            }

            IOnScreenConfig onScreenConfig = CreateOnScreenConfig(configManager.AppExtInfo);
            onScreenConfig.Initialize(configManager);
            this.ccExtensionConfig.Content = onScreenConfig;
        }

        /// <summary>
        /// Creates the IOnScreenConfig control found in the extension's assembly.
        /// </summary>
        private static IOnScreenConfig CreateOnScreenConfig(AppExtInfoType appExtInfo)
        {
            // The assembly must already be loaded in the app domain, because nothing is loaded
            // here. Names are compared case-insensitively, and First throws
            // InvalidOperationException when no loaded assembly matches.
            Assembly appExtAssembly = AppDomain.CurrentDomain.GetAssemblies()
                .First(p => string.Equals(p.GetName().Name, appExtInfo.AssemblyName, StringComparison.OrdinalIgnoreCase));

            // Window types are skipped because WPF does not accept a Window as the Content of a
            // ContentControl. With several candidates, the first in GetTypes order wins.
            Type onScreenConfigType = appExtAssembly.GetTypes()
                .FirstOrDefault(p => !p.IsAbstract && typeof(IOnScreenConfig).IsAssignableFrom(p) && !typeof(Window).IsAssignableFrom(p));
            if (onScreenConfigType == null)
            {
                string message = string.Format("The assembly {0} holds no configuration control.", appExtInfo.AssemblyName);
                _Logger.Error(message);
                throw new InvalidOperationException(message);
            }

            // The type needs a public parameterless constructor; otherwise Activator throws.
            return (IOnScreenConfig)Activator.CreateInstance(onScreenConfigType);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_configManager.SettingsForEdit != null)
                {
                    _configManager.SettingsForEdit.EndEdit();
                }
                _configManager.SaveSettings();
                _saved = true;
                Close();
            }
            catch (Exception ex)
            {
                // The window stays open after a failure, so the user can retry or cancel.
                string message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);
                MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closed is raised after Save, after Cancel and after a title-bar close alike.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Anything not saved is put back as it was when the window opened.
            if (!_saved && _configManager.SettingsForEdit != null)
            {
                _configManager.SettingsForEdit.CancelEdit();
            }
        }
    }
}
