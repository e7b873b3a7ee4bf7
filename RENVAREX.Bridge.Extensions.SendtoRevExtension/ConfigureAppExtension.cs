/*
 * Runs the extension through the host's lifecycle of initialize, can-execute check, execute and
 * cleanup, reporting each stage through OnExtensionStatusChanged. On execute, its one job is to
 * open the configuration dialog through DisplayConfigHelper. It passes the shared settings, the
 * runtime context and the ConfigSettings built in the constructor. CanExecute must run first: it
 * stores its result in _canExecute, which Execute checks instead of testing the shared settings
 * again.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using log4net;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    public class ConfigureAppExtension : LocalAppExtensionBase
    {
        #region Private Member Data

        private static ILog _Logger = LogManager.GetLogger(typeof(ConfigureAppExtension).Name);
        /// <summary>
        /// The same instance is passed to every dialog that Configure opens.
        /// </summary>
        private ConfigSettings _extConfigSettings;
        /// <summary>
        /// Set only by CanExecute, and false until that has run.
        /// </summary>
        private bool _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Building ConfigSettings reads the config file and the profiles, so a failure there
        /// escapes this constructor.
        /// </summary>
        public ConfigureAppExtension(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext extRuntimeContext) : 
            base(sharedConfigSettings, extRuntimeContext)
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);
            _extConfigSettings = new ConfigSettings();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Looks only at the shared settings. The extension's own ConfigSettings is not consulted.
        /// </summary>
        public override bool IsConfigured()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);
            
            return SharedConfigSettingsAreValid();
        }

        public override void Configure()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);

            // With invalid shared settings, this returns with no status change and no dialog.
            if (SharedConfigSettingsAreValid())
            {
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.CONFIGURING, "Configuring this extension..."));
                // The dialog may be queued onto the UI thread rather than shown at once, so
                // Configure can return before it appears.
                DisplayConfigHelper displayConfigHelper = new DisplayConfigHelper(this.SharedConfigSettings, this._extConfigSettings, this.ExtensionRuntimeContext);
                displayConfigHelper.DisplayConfigurationDialog();
            }

            
        }

        /// <summary>
        /// Logs the new profile's type, content source type and name, and does nothing else.
        /// </summary>
        private void ProfileWizard_ProfileCreatedEvent(CreateUserProfileWizard sender, ProfileEventArgs e)
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);
            infoMsg = string.Format("New Configuration Profile created from Template: {0}, content type: {1}, named: {2}",e.CurrentProfile.ProfileType, e.CurrentProfile.ContentSourceType, e.CurrentProfile.Name);
            _Logger.Info(infoMsg);
        }

        public override bool CanExecute()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);

            // Only the valid case raises READYFOREXECUTE. The invalid case returns false with no
            // status event.
            if (SharedConfigSettingsAreValid())
            {
                _canExecute = true;
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.READYFOREXECUTE, $"CanExecute this extension."));
                return _canExecute;
            }

            _canExecute = false;
            return _canExecute;
        }



        public override void Initialize()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.INITIALIZED, $"Extension is initialized."));

        }

        public override void Execute()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);
            try
            {
                // The flag holds the last CanExecute result, so shared settings that turn invalid
                // afterwards are not rechecked here. Configure does recheck them and then shows
                // nothing.
                if (_canExecute)
                {
                    Configure();
                    // EXECUTING is raised after Configure returns. When called on the UI thread,
                    // that is after the modal dialog closes.
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.EXECUTING, "This extension has execute."));
                }
                else
                {
                    infoMsg = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(infoMsg);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ERROR, infoMsg));
                }
            }
            catch (Exception exc)
            {
                infoMsg = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {exc.Source}-{exc.Message}";
                _Logger.Error(infoMsg);
                throw;
            }
        }

        public override void Cleanup()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.CLEANEDUP, $"Extension cleaned up."));
        }

        #endregion

    }
}
