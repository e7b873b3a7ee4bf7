/*
 * Base for extensions run on this PC. It keeps the shared settings and the runtime context given
 * to its constructor, which AppExtensionFactory.CreateLocalAppExtension supplies, and offers
 * subclasses a check of the selected service settings.
 */
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// An extension run on this PC for an action (folder, configuration, ...) with the shared
    /// settings and the run-time context it was started with.
    /// </summary>
    public abstract class LocalAppExtensionBase : AppExtensionBase
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(LocalAppExtensionBase).Name);

        private SharedConfigSettings _sharedConfigSettings;
        private AppExtRuntimeContext _extensionRuntimeContext;

        /// <summary>
        /// Both properties are settable, so the settings or the context can be replaced after
        /// construction.
        /// </summary>
        public SharedConfigSettings SharedConfigSettings
        {
            get { return _sharedConfigSettings; }
            set { _sharedConfigSettings = value; }
        }

        public AppExtRuntimeContext ExtensionRuntimeContext
        {
            get { return _extensionRuntimeContext; }
            set { _extensionRuntimeContext = value; }
        }

        /// <summary>
        /// Protected, so only subclasses call it; CreateLocalAppExtension reaches it through a
        /// public subclass constructor with the same two parameters.
        /// </summary>
        protected LocalAppExtensionBase(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext extRuntimeContext)
        {
            _sharedConfigSettings = sharedConfigSettings;
            _extensionRuntimeContext = extRuntimeContext;
        }

        /// <summary>
        /// Unlike the token variant, this takes no arguments and works from the stored settings and
        /// context.
        /// </summary>
        public abstract bool CanExecute();

        /// <summary>
        /// True when a bridge and a device service setting are selected and neither was found
        /// invalid.
        /// </summary>
        protected bool SharedConfigSettingsAreValid()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            // Each failed check logs a warning and returns false, so the log shows which
            // requirement failed.
            if (_sharedConfigSettings == null || _sharedConfigSettings.UserServiceSettingsManager == null)
            {
                _Logger.Warn("The shared config settings or their user service settings are missing.");
                return false;
            }

            UserServiceSetting bridgeServiceSetting = _sharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting;
            UserServiceSetting deviceServiceSetting = _sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
            // Only INVALID rejects a setting; any other validation status passes this check.
            if (bridgeServiceSetting == null || bridgeServiceSetting.ValidationStatusType == ValidationStatusTypes.INVALID)
            {
                _Logger.Warn("No valid bridge service setting is selected.");
                return false;
            }
            if (deviceServiceSetting == null || deviceServiceSetting.ValidationStatusType == ValidationStatusTypes.INVALID)
            {
                _Logger.Warn("No valid device service setting is selected.");
                return false;
            }

            return true;
        }
    }
}
