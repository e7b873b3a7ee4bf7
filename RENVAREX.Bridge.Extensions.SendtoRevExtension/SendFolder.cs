/*
 * Extension that sends files from a folder named at run time. CanExecute looks up the user profile
 * for the Folder argument; when none exists, it reports ConfiguringExtension and opens the
 * configuration dialog. Execute, which requires a successful CanExecute on the same instance,
 * looks the profile up again and opens the upload window for it. IsConfigured only reads the
 * settings' validity flag and raises no status. Each lifecycle step logs its call and reports
 * through the base class's status-changed notification.
 */
using System;
using System.Windows;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using System.Reflection;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    public class SendFolder : LocalAppExtensionBase
    {     
        // log4net Logger
        static ILog _Logger = LogManager.GetLogger(typeof(SendFolder).Name);

        /// <summary>
        /// Created with the instance and never reassigned. The dialog, the profile lookups and the
        /// uploader all receive this same object.
        /// </summary>
        private ConfigSettings _extConfigSettings = new ConfigSettings();
        /// <summary>
        /// Written only by CanExecute, which resets it to false at the start of each call; Execute
        /// refuses to run unless it is true.
        /// </summary>
        private bool _canExecute = false;

        public SendFolder(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext extRuntimeContext) 
            : base(sharedConfigSettings, extRuntimeContext)
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
        }

        public override bool IsConfigured()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // Returns the flag held by the extension settings without validating anything or
            // raising a status.
            return _extConfigSettings.AreSettingsValid;
        }

        public override void Configure()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // Unlike SendFile.Configure, this does not check the shared settings first; the dialog
            // is always shown.
            StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ConfiguringExtension, message);
            base.OnExtensionStatusChanged(args);

            DisplayConfigHelper displayConfig = new DisplayConfigHelper(base.SharedConfigSettings, _extConfigSettings, base.ExtensionRuntimeContext);
            displayConfig.DisplayConfigurationDialog();
        }

        public override bool CanExecute()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            _canExecute = false;

            // Verify that the user profile contains the running arguments
            string callingFolderPath = string.Empty;
            // Without a Folder argument, the method returns false straight away and opens no
            // dialog.
            if (base.ExtensionRuntimeContext.RunTimeArguments.TryGetValue("Folder", out callingFolderPath))
            {
                message = string.Format("Searching user profile settings for folder: {0}", callingFolderPath);
                _Logger.Info(message);
                // The profile lookup is by folder path, ignoring case, as the profiles manager defines it.
                if (_extConfigSettings.UserConfigProfilesManager.FindProfileByFolderPath(callingFolderPath) != null)
                {
                    message = string.Format("User Profile setting for {0} was found.", callingFolderPath);
                    _Logger.Info(message);
                    _canExecute = true;
                }
                else
                {
                    message = string.Format("User Profile setting for {0} was NOT found.", callingFolderPath);
                    _Logger.Info(message);
                    _canExecute = false;
                }

                // We didn't find the folder path in the profiles, so launch the Configure so that the user can supply the
                // information
                if (!_canExecute)
                {
                    message = string.Format("No User Profile setting for {0} was found, configure a new profile", callingFolderPath );
                    _Logger.Info(message);
                    StatusChangedEventArgs statusArgs = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ConfiguringExtension, message);
                    base.OnExtensionStatusChanged(statusArgs);

                    this.Configure();
                }
            }

            return _canExecute;
        }

        public override void Initialize()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionInitialized, message);
            base.OnExtensionStatusChanged(args);
        }

        public override void Execute()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            try
            {
                // Lists the files of the folder's profile, for the user to pick an encounter and the
                // files to upload; the uploads happen from that window.
                if (_canExecute)
                {
                    // The profile is found again from the same Folder argument rather than kept
                    // from CanExecute, so the lookup reflects the settings as they are now.
                    DeviceConfigProfile deviceProfile = _extConfigSettings.UserConfigProfilesManager.FindProfileByFolderPath(base.ExtensionRuntimeContext.RunTimeArguments["Folder"]);
                    // The uploader is created and shown in one step; ExtensionExecuted is reported
                    // once DisplayForUpload returns.
                    new DeviceProfileUploader(base.SharedConfigSettings, _extConfigSettings, base.ExtensionRuntimeContext, deviceProfile).DisplayForUpload();

                    message = "Execute the SendtoRev";
                    StatusChangedEventArgs notCanExecArgs = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionExecuted, message);
                    base.OnExtensionStatusChanged(notCanExecArgs);
                    _Logger.Info(message);
                }
                else
                {
                    message = "_canExecute is set to false, you must call the CanExecute method first.";
                    StatusChangedEventArgs notCanExecArgs = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message);
                    base.OnExtensionStatusChanged(notCanExecArgs);
                    _Logger.Error(message);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, reported as an Error status carrying the same text, and
                // then rethrown with its original stack trace.
                message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);
                StatusChangedEventArgs exceptionArgs = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message);
                base.OnExtensionStatusChanged(exceptionArgs);
                throw;
            }
        }

        public override void Cleanup()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // Nothing is released here; the method only reports ExtensionWasCleanedup.
            StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionWasCleanedup, message);
            base.OnExtensionStatusChanged(args);
        }
    }
}
