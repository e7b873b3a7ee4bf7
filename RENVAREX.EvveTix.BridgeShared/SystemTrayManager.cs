using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared
{
    /// <summary>
    /// The application's icon in the notification area and its balloon tips. All instances share
    /// one icon; disposing any of them removes it.
    /// </summary>
    public class SystemTrayManager : IDisposable
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SystemTrayManager).Name);

        private const string _trayText = "RevIntegrator for Imaging";
        private const int _balloonTipTimeout = 5000;

        private static NotifyIcon _notifyIcon;
        private SharedConfigSettings _sharedConfigSettings;
        #endregion

        #region constructors
        public SystemTrayManager(SharedConfigSettings sharedConfigSettings)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            _sharedConfigSettings = sharedConfigSettings;
            if (_notifyIcon == null)
            {
                _notifyIcon = new NotifyIcon() { Icon = SystemIcons.Application, Text = _trayText, Visible = true };
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// The settings whose Display* flags filter the tips; the window hands over reloaded ones.
        /// </summary>
        public SharedConfigSettings SharedConfigSettings
        {
            set { _sharedConfigSettings = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Shows the message when the Display* setting of its type allows it, or when it is
        /// important. Information (the activity log's debug lines) follows DisplayDataMessages and
        /// Process follows DisplayInfoMessages.
        /// </summary>
        public void ShowBalloonTip(MessageTypes messageType, string message, bool important)
        {
            bool display = important;
            switch (messageType)
            {
                case MessageTypes.Information:
                    display |= _sharedConfigSettings.DisplayDataMessages;
                    break;
                case MessageTypes.Error:
                    display |= _sharedConfigSettings.DisplayErrors;
                    break;
                case MessageTypes.Success:
                    display |= _sharedConfigSettings.DisplaySuccessMessages;
                    break;
                case MessageTypes.Process:
                    display |= _sharedConfigSettings.DisplayInfoMessages;
                    break;
            }

            if (display && _notifyIcon != null && !string.IsNullOrEmpty(message))
            {
                _notifyIcon.ShowBalloonTip(_balloonTipTimeout, _trayText, message, messageType == MessageTypes.Error ? ToolTipIcon.Error : ToolTipIcon.Info);
            }
        }

        public void Dispose()
        {
            if (_notifyIcon != null)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }
        }
        #endregion
    }
}
