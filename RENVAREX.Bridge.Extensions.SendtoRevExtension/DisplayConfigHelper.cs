/*
 * Opens the extension's configuration window on the WPF UI thread, whichever thread asks. The
 * constructor stores the shared settings, the extension settings and a runtime context.
 * DisplayConfigurationDialog then either shows the dialog directly or queues DisplayDialogWorker
 * on the application's dispatcher.
 */
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    internal class DisplayConfigHelper
    {
        #region Private Data Members

        private static ILog _Logger = LogManager.GetLogger(typeof(DisplayConfigHelper).Name);
        private SharedConfigSettings _sharedConfigSettings;
        private ConfigSettings _extConfigSettings;
        AppExtRuntimeContext _runtimeContext;

        #endregion

        #region Constructor

        public DisplayConfigHelper(SharedConfigSettings sharedConfigSettings, 
            ConfigSettings extensionConfigSettings, 
            AppExtRuntimeContext runtimeContext)
        {
            this._sharedConfigSettings = sharedConfigSettings;
            this._extConfigSettings = extensionConfigSettings;
            if (runtimeContext == null)
            {
                // A null context is replaced by one with an empty dictionary and the Share action,
                // so the dialog always receives a non-null context.
                runtimeContext = new AppExtRuntimeContext(new Dictionary<string, string>(), AppExtRuntimeContext.ActionTypes.Share);
            }
            this._runtimeContext = runtimeContext;
        }

        #endregion

        #region Public Methods

        public void DisplayConfigurationDialog()
        {
            string infoMsg = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);

            // A replacement ConfigSettings reads the config file in its constructor and can throw.
            if (_extConfigSettings == null)
            {
                _extConfigSettings = new ConfigSettings();
            }
            Dispatcher uiDispatcher = Application.Current.Dispatcher;
            infoMsg = "DisplayConfigurationDialog method calling Application.Current.Dispatcher.CheckAccess";
            _Logger.Info(infoMsg);

            // On the UI thread, the modal dialog is shown and this call blocks until it closes.
            // From other threads, BeginInvoke queues the work and returns at once, so any
            // exception then surfaces on the dispatcher, not to the caller.
            if (uiDispatcher.CheckAccess())
            {
                DisplayDialogWorker();
            }
            else
            {
                uiDispatcher.BeginInvoke(new Action(this.DisplayDialogWorker));
            }
        }

        #endregion

        #region Private Methods

        private void DisplayDialogWorker()
        {
            if (_extConfigSettings == null)
            {
                _extConfigSettings = new ConfigSettings();
            }

            // A new ExtensionConfig opens only when UIHelper reports none open, so repeated calls
            // do not stack dialogs.
            if (!UIHelper.IsWindowOpen<ExtensionConfig>(string.Empty))
            {
                ExtensionConfig extensionConfigDialog = new ExtensionConfig(_sharedConfigSettings, _extConfigSettings, _runtimeContext);
                extensionConfigDialog.ShowDialog();
            }
            
        }

        #endregion
    }
}
