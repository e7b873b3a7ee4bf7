/*
 * Opens the extension configuration window for a given ConfigManager on the WPF UI thread.
 * DisplayConfigurationDialog logs the call. It runs the worker directly when it is already on the
 * dispatcher thread, and otherwise queues the worker with BeginInvoke. The worker opens a window
 * only when no AppExtensionConfigWindow is open, because an empty name makes UIHelper match on
 * window type alone.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    /// <summary>
    /// Shows an extension's configuration window on the UI thread.
    /// </summary>
    public class DisplayConfigHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DisplayConfigHelper).Name);
        private ConfigManager _configManager;

        public DisplayConfigHelper(ConfigManager configManager)
        {
            _configManager = configManager;
        }

        public void DisplayConfigurationDialog()
        {
            string infoMsg = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(infoMsg);

            // Requires a running WPF Application, since Application.Current is read without a null
            // check.
            Dispatcher uiDispatcher = Application.Current.Dispatcher;
            if (uiDispatcher.CheckAccess())
            {
                DisplayDialogWorker();
            }
            else
            {
                // BeginInvoke does not wait, so from a background thread this method returns
                // before the window appears.
                uiDispatcher.BeginInvoke(new Action(this.DisplayDialogWorker));
            }
        }

        private void DisplayDialogWorker()
        {
            // Only one configuration window at a time.
            if (!UIHelper.IsWindowOpen<AppExtensionConfigWindow>(string.Empty))
            {
                AppExtensionConfigWindow configWindow = new AppExtensionConfigWindow(_configManager);
                // ShowDialog blocks until the window closes, so on the direct path the caller
                // waits as well.
                configWindow.ShowDialog();
            }
        }
    }
}
