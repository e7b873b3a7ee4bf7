using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// The uploader of PrepareFilesForUpload: a details request opens the item's FilePreview
    /// through the display manager (after login), and a delete request closes that preview before
    /// the file is deleted or archived on the UI thread.
    /// </summary>
    public class DeviceProfileUploader : DeviceProfileUploaderBase
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(DeviceProfileUploader).Name);

        private ConfigSettings _extConfigSettings;
        private AppExtRuntimeContext _runtimeContext;
        private DisplayManager _displayManager;

        public DisplayManager DisplayManager
        {
            get { return _displayManager; }
        }

        public DeviceProfileUploader(SharedConfigSettings sharedConfigSettings, ConfigSettings extensionConfigSettings, AppExtRuntimeContext runtimeContext, DeviceConfigProfile deviceProfile)
            : base(sharedConfigSettings, deviceProfile)
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            _extConfigSettings = extensionConfigSettings;
            _runtimeContext = runtimeContext;
            _displayManager = new DisplayManager(sharedConfigSettings, extensionConfigSettings, runtimeContext);
        }

        /// <summary>
        /// Opens PrepareFilesForUpload for this uploader on the UI thread, shown once the user is
        /// logged in; the window leaves the display manager when it closes.
        /// </summary>
        public void DisplayForUpload()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            Dispatcher uiDispatcher = Application.Current.Dispatcher;
            if (uiDispatcher.CheckAccess())
            {
                DisplayForUploadWorker();
            }
            else
            {
                uiDispatcher.BeginInvoke(new Action(this.DisplayForUploadWorker));
            }
        }

        private void DisplayForUploadWorker()
        {
            _displayManager.AddOrShowWindowforDisplay(this, () =>
            {
                PrepareFilesForUpload window = new PrepareFilesForUpload(this.SharedConfigSettings, _extConfigSettings, _runtimeContext, this);
                window.Closed += (sender, e) => _displayManager.RemoveWindowforDisplay(this, true);
                return window;
            });
        }

        protected override void OnItemActionRequested(EncounterFileItem item, ActionRequestedEventArgs args)
        {
            switch (args.Action)
            {
                case ActionRequestedEventArgs.eAction.DISPLAYDETAILS:
                    // The preview is tracked under its item, so a second request shows the same window.
                    _displayManager.AddOrShowWindowforDisplay(item, () => new FilePreview(this.SharedConfigSettings, _extConfigSettings, _runtimeContext, item,
                        (window, isClosing) => _displayManager.RemoveWindowforDisplay(item, isClosing)));
                    break;
                case ActionRequestedEventArgs.eAction.CLOSEDETAILSDELETE:
                    _displayManager.RemoveWindowforDisplayDelete(item, false, args.ForceAction);
                    break;
                default:
                    base.OnItemActionRequested(item, args);
                    break;
            }
        }
    }
}
