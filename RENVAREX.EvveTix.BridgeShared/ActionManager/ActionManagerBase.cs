using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// An action manager runs extensions for the main window: Initialize and Execute are called
    /// on pool threads, one manager after the other, and must neither throw nor block; Cleanup is
    /// called on the UI thread. The cycle starts again after every settings save.
    /// </summary>
    public abstract class ActionManagerBase
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ActionManagerBase).Name);

        public event StatusChangedDelegate StatusChangedEvent;

        private SharedConfigSettings _sharedConfigSettings;
        private AppExtRuntimeContext _runtimeContext;
        private SystemTrayManager _systemTrayManager;

        /// <summary>
        /// Settable, so a manager can be given the settings reloaded after a save.
        /// </summary>
        public virtual SharedConfigSettings SharedConfigSettings
        {
            get { return _sharedConfigSettings; }
            set { _sharedConfigSettings = value; }
        }

        public AppExtRuntimeContext RuntimeContext
        {
            get { return _runtimeContext; }
        }

        public virtual SystemTrayManager SystemTrayManager
        {
            get { return _systemTrayManager; }
            set { _systemTrayManager = value; }
        }
        #endregion

        #region constructors
        protected ActionManagerBase(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
        {
            _sharedConfigSettings = sharedConfigSettings;
            _runtimeContext = runtimeContext;
        }
        #endregion

        #region methods
        public abstract void Initialize();
        public abstract void Execute();
        public abstract void Cleanup();

        protected void OnStatusChanged(ActionManagerStatusEventArgs.Status status, string message)
        {
            OnStatusChanged(new ActionManagerStatusEventArgs(status, message));
        }

        protected virtual void OnStatusChanged(ActionManagerStatusEventArgs e)
        {
            if (StatusChangedEvent != null)
                StatusChangedEvent(this, e);
        }

        /// <summary>
        /// Relays an extension's status: an exception or error is InError, anything else Running.
        /// </summary>
        protected void AppExtension_ExtensionStatusChanged(object sender, StatusChangedEventArgs e)
        {
            string message = string.Format("{0}: {1}", sender.GetType().Name, e.Message);
            _Logger.Info(string.Format("Extension status {0}, {1}", e.CurrentStatus, message));

            OnStatusChanged(e.CurrentStatus == StatusChangedEventArgs.eStatus.EXCEPTION ? ActionManagerStatusEventArgs.Status.InError : ActionManagerStatusEventArgs.Status.Running, message);
        }

        protected string ExceptionMessage(MethodBase method, System.Exception ex)
        {
            string message = string.Format("{0}.{1} exception: {2}-{3}", method.ReflectedType.Name, method.Name, ex.Source, ex.Message);
            _Logger.Error(message);
            return message;
        }
        #endregion
    }
}
