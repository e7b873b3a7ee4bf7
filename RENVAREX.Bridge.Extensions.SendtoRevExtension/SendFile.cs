/*
 * Extension that sends one file named at run time to the device service. CanExecute builds a
 * device-service client from the selected shared service setting and sets the flag that Execute
 * requires, so the two must be called in that order on the same instance. Execute finds the user
 * profile for the file's folder, preselects that file among the profile's uploadable items and
 * opens the upload window. The ConfigSettings instance built in the constructor is the one passed
 * to the configuration dialog and the uploader and searched for profiles. Each lifecycle step logs
 * its call and reports progress through the base class's status-changed notification.
 */
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Windows;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    public class SendFile : LocalAppExtensionBase
    {  
        // log4net Logger
        static ILog _Logger = LogManager.GetLogger(typeof(SendFile).Name);

        public event ExtensionStatusChangedDelegate ExtensionStatusChanged;

        /// <summary>
        /// Read from the extension's config file when the extension is created.
        /// </summary>
        private ConfigSettings _extConfigSettings = null;
        private deviceClient _deviceClient = null;
        /// <summary>
        /// Set only by CanExecute and read by Execute; it stays false until a CanExecute call on
        /// this instance succeeds.
        /// </summary>
        private bool _canExecute = false;

        public SendFile(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext extRuntimeContext)
            : base(sharedConfigSettings, extRuntimeContext)
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // The extension settings object is created here and not reassigned anywhere in this
            // class, so the null checks on it below pass once the constructor has run.
            _extConfigSettings = new ConfigSettings();
        }

        public override bool IsConfigured()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Both conditions must hold. The error branch is taken when either the extension
            // settings are missing or the shared settings fail validation. AreSettingsValid is set
            // to true only on success, after ExtensionIsConfigured has been reported.
            if (_extConfigSettings != null && SharedConfigSettingsAreValid())
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionIsConfigured, message);
                base.OnExtensionStatusChanged(args);
                _extConfigSettings.AreSettingsValid = true;
                return true;
            }
            else
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, "This Extension's configuration settings are null.");
                base.OnExtensionStatusChanged(args);
                return false;
            }
        }

        public override void Configure()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // When the shared settings fail validation, nothing is shown and no status is raised.
            // Otherwise the dialog receives the same extension settings object that Execute
            // searches for profiles.
            if (base.SharedConfigSettingsAreValid())
            {
                StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ConfiguringExtension, "Configuring this extension.");
                base.OnExtensionStatusChanged(args);

                DisplayConfigHelper displayConfig = new DisplayConfigHelper(base.SharedConfigSettings, _extConfigSettings, base.ExtensionRuntimeContext);
                displayConfig.DisplayConfigurationDialog();
            }
        }

        public override bool CanExecute()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            SharedConfigSettingsAreValid();
            try
            {

                // Each run-time argument is logged as a key/value pair, including the Folder
                // argument that Execute reads.
                foreach (KeyValuePair<string, string> item in base.ExtensionRuntimeContext.RunTimeArguments)
                {
                    string message1 = string.Format(" Key: {0}, Value: {1}", item.Key, item.Value);
                    _Logger.Info(message1);
                }

                // Both values come from the selected device service setting. If no setting is
                // selected, the property access throws; the catch below logs the exception and
                // rethrows it, and no status event is raised.
                UserServiceSetting deviceServiceSetting = base.SharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
                ServiceEnvironment deviceServiceEnvironment = base.SharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.ServiceEnvironmentMapping;
                // The client is bound to the endpoint name of the setting's service environment,
                // and the setting's user name and password are used as its credentials.
                this._deviceClient = new deviceClient(deviceServiceEnvironment.EndPointName);
                _deviceClient.ClientCredentials.UserName.UserName = deviceServiceSetting.Username;
                _deviceClient.ClientCredentials.UserName.Password = deviceServiceSetting.Password;

                if (_extConfigSettings != null && base.SharedConfigSettings != null)
                {
                    _canExecute = true;
                }
                else
                {
                    _canExecute = false;
                }
            }
            catch (Exception ex)
            {
                message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);
                throw;
            }
            // This point is reached only when no exception occurred. The result is logged and
            // reported as ExtensionCanExecute with the logged text, whether it is true or false.
            message = string.Format("CanExecute returning {0}", _canExecute);
            _Logger.Info(message);

            StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionCanExecute, message);
            base.OnExtensionStatusChanged(args);

            return _canExecute;
        }

        public override void Initialize()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // The shared-settings check is run and ExtensionInitialized is reported; no field of
            // this class changes here.
            SharedConfigSettingsAreValid();

            StatusChangedEventArgs args = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionInitialized, message);
            base.OnExtensionStatusChanged(args);
        }
        public override void Execute()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            try
            {
                // Execute reports an error when CanExecute has not succeeded. Otherwise the Folder
                // argument names the file to send: the profile of its folder lists the folder's
                // files with this one already selected, for the user to pick an encounter.
                if (!_canExecute)
                {
                    message = "_canExecute is set to false, you must call the CanExecute method first.";
                    _Logger.Error(message);
                    StatusChangedEventArgs errorArgs = new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message);
                    base.OnExtensionStatusChanged(errorArgs);
                }
                else
                {
                    // The Folder argument may hold either a file path or a folder path. For an
                    // existing file such as C:\data\scan.pdf, the folder searched is C:\data. Any
                    // other value is used as the folder itself, and then no item's full file name
                    // equals it, so nothing is preselected.
                    string fileFullname = base.ExtensionRuntimeContext.RunTimeArguments["Folder"];
                    string folder = File.Exists(fileFullname) ? Path.GetDirectoryName(fileFullname) : fileFullname;
                    DeviceConfigProfile deviceProfile = _extConfigSettings.UserConfigProfilesManager.FindProfileByFolderPath(folder);
                    // An unknown folder is reported as an Error status and the method returns
                    // without opening any window.
                    if (deviceProfile == null)
                    {
                        message = string.Format("No User Profile setting for {0} was found, configure a new profile", folder);
                        _Logger.Error(message);
                        base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
                    }
                    else
                    {
                        DeviceProfileUploader uploader = new DeviceProfileUploader(base.SharedConfigSettings, _extConfigSettings, base.ExtensionRuntimeContext, deviceProfile);
                        // Every uploadable item is cast to FileItem, so any other item type makes
                        // the cast throw, which the catch wraps. The comparison ignores case, so
                        // C:\Data\Scan.PDF matches c:\data\scan.pdf. Every other item is
                        // deselected.
                        foreach (UploadableItemBase item in uploader.UploadableItems)
                        {
                            item.IsSelected = string.Equals(((FileItem)item).FullFilename, fileFullname, StringComparison.OrdinalIgnoreCase);
                        }
                        uploader.DisplayForUpload();
                        base.OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ExtensionExecuted, "Execute the SendtoRev"));
                    }
                }
            }
            catch (Exception ex)
            {
                message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);
                // The original exception is kept as the inner exception of a new one whose message
                // names the class, method, source and text.
                throw new Exception(message, ex);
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
