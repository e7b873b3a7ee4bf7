/*
 * Shows a settings dialog bound directly to one SharedConfigSettings object, which the child
 * controls edit in place. The constructor binds the window and gives the settings to the device
 * interface control, which it initializes. It also gives them to the extensions control. Save and
 * the SaveandClose command both persist through SaveSettings and clear the dirty flag. The command
 * also closes the window. Selecting the Extensions tab first saves, then gives the extensions
 * control the runtime context and fills its installed list when it loads.
 */
using RENVAREX.EvveTix.BridgeManager.UserControls;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENVAREX.EvveTix.BridgeManager
{
    /// <summary>
    /// Interaction logic for SettingsWindow
    /// </summary>
	public partial class SettingsWindow : Window
	{
        private SharedConfigSettings _sharedConfigSettings;
        private AppExtRuntimeContext _extRuntimeContext;
        private static ILog _Logger = LogManager.GetLogger(typeof(SettingsWindow).Name);

        /// <summary>
        /// Stays null until the Extensions tab is selected, so the Loaded handler does nothing
        /// before then.
        /// </summary>
        ucExtensionsSettings _extSettings;

        bool _isDirty;

        #region constructors
        public SettingsWindow(SharedConfigSettings sharedSettings, AppExtRuntimeContext extRuntimeContext)
		{
            try
            {
                this._sharedConfigSettings = sharedSettings;
                // DataContext is set before InitializeComponent, so bindings created while the
                // XAML loads resolve against the settings at once.
                this.DataContext = this._sharedConfigSettings;
                this._extRuntimeContext = extRuntimeContext;
                InitializeComponent();

                ucDeviceInterfaceSettings.SharedConfigSettings = this._sharedConfigSettings;
                // Initialize needs SharedConfigSettings already assigned. The extensions control
                // gets only the settings here. Its runtime context waits for tab selection.
                ucDeviceInterfaceSettings.Initialize();

                ucExtensionSettings.SharedConfigSettings = this._sharedConfigSettings;
                
          
            }
            catch (Exception ex)
            {
                // The prefix comes from reflection. In a constructor it reads e.g.
                // "SettingsWindow..ctor exception: …", since the constructor's method name is
                // ".ctor". The error is only logged, so the window is still created.
                string errMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name,
                                                ex.Source, ex.Message);
                _Logger.Error(errMsg);

            }
        }

        
        #endregion

        #region button events
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If SaveSettings throws, _isDirty and the status text keep their old values, and
                // the failure appears only in the log.
                _sharedConfigSettings.SaveSettings();
                _isDirty = false;
                tboxStatus.Text = "Shared Application Configure Settings were saved.";
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name,
                                                ex.Source, ex.Message);
                _Logger.Error(errMsg);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveandClose_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled, whatever the state of _isDirty.
            e.CanExecute = true;
        }

        private void SaveandClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _sharedConfigSettings.SaveSettings();
                _isDirty = false;
                tboxStatus.Text = "Shared Application Configure Settings were saved.";
        
                // Close is reached only after a successful save. On failure the window stays open.
                Close();
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name,
                                                ex.Source, ex.Message);
                _Logger.Error(errMsg);
            }
        }
        #endregion

        #region tab change events
        private void TabSelectionChanged(object sender,System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The check uses the tab's current IsSelected state, not which item changed, so any
            // selection change raised while Extensions is selected repeats this work.
            if (tabItemExtensions.IsSelected)
            {
                // Saving first persists edits made on other tabs before the extensions control
                // works from the same settings.
                _sharedConfigSettings.SaveSettings();

                _extSettings = ucExtensionSettings;
                _extSettings.SharedConfigSettings = _sharedConfigSettings;
                _extSettings.ExtensionRuntimeContext = _extRuntimeContext;
                // Population waits for Loaded, so it runs once the control has been loaded into
                // the window.
                _extSettings.Loaded += ExtSettingsUserControl_Loaded;


            }
        }

        private void ExtSettingsUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_extSettings != null)
            {
                _extSettings.PopulateExtensionsInstalledList();
            }
        }
        #endregion
    }
}
