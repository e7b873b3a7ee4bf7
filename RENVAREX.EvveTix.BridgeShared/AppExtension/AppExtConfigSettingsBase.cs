/*
 * Common state for extension settings classes: completeness and validity flags that notify
 * bindings when set, and a SettingsChanged event that derived classes raise after changing
 * settings. Reading and saving are left to each subclass.
 */
using System;
using System.Configuration;
using log4net;

namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// Base of extension settings that are kept in the appSettings of the extension's own
    /// "&lt;assembly&gt;.config" file.
    /// </summary>
    public abstract class AppExtConfigSettingsBase : BindableBase
    {
        #region fields
        /// <summary>
        /// Static and named after the base class, so every subclass logs under this one logger name
        /// unless it declares its own.
        /// </summary>
        protected static ILog _Logger = LogManager.GetLogger(typeof(AppExtConfigSettingsBase).Name);

        protected Configuration _config;
        protected bool _isConfigComplete;
        protected string _validationErrMsg = string.Empty;
        protected bool _settingsValid;
        #endregion

        #region events
        public event EventHandler SettingsChanged;
        #endregion

        #region properties
        public bool IsConfigComplete
        {
            get { return _isConfigComplete; }
            // Notifies on every assignment, even when the value is unchanged; AreSettingsValid
            // below behaves the same way.
            set
            {
                _isConfigComplete = value;
                RaisePropertyChanged("IsConfigComplete");
            }
        }

        public bool AreSettingsValid
        {
            get { return _settingsValid; }
            set
            {
                _settingsValid = value;
                RaisePropertyChanged("AreSettingsValid");
            }
        }
        #endregion

        #region methods
        public abstract void ReadSettingsfromFile();

        public abstract void SaveSettings();

        protected void RaiseSettingsChanged()
        {
            if (SettingsChanged != null)
                SettingsChanged(this, EventArgs.Empty);
        }
        #endregion
    }
}
