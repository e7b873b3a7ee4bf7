using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// Wraps an action manager: forwards Initialize, Execute and Cleanup to it and raises its
    /// statuses as its own, since the window listens only to the outer manager.
    /// </summary>
    public abstract class ActionManagerDecorator : ActionManagerBase
    {
        protected readonly ActionManagerBase _actionManager;
        private ActionManagerStatusEventArgs _wrappedDisabled;
        private bool _actionHasRun;

        protected ActionManagerDecorator(ActionManagerBase actionManager, SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
            : base(sharedConfigSettings, runtimeContext)
        {
            _actionManager = actionManager;
            _actionManager.StatusChangedEvent += ActionManager_StatusChangedEvent;
        }

        public override SharedConfigSettings SharedConfigSettings
        {
            get { return base.SharedConfigSettings; }
            set
            {
                base.SharedConfigSettings = value;
                _actionManager.SharedConfigSettings = value;
            }
        }

        public override SystemTrayManager SystemTrayManager
        {
            get { return _actionManager.SystemTrayManager; }
            set { _actionManager.SystemTrayManager = value; }
        }

        public override void Initialize()
        {
            _actionManager.Initialize();
        }

        /// <summary>
        /// Executes the wrapped manager, then the decorator's own action, which runs once and not
        /// again when the settings are reloaded.
        /// </summary>
        public override void Execute()
        {
            _actionManager.Execute();
            if (!_actionHasRun)
            {
                _actionHasRun = true;
                ExecuteAction();
            }
        }

        protected virtual void ExecuteAction()
        {
        }

        public override void Cleanup()
        {
            _actionManager.Cleanup();
        }

        /// <summary>
        /// A decorator with a run of its own holds the wrapped manager's Disabled until that run has
        /// ended, as the window stops listening at Disabled.
        /// </summary>
        protected virtual bool HoldsWrappedDisabled
        {
            get { return true; }
        }

        protected void RaiseWrappedDisabled()
        {
            ActionManagerStatusEventArgs wrappedDisabled = _wrappedDisabled;
            _wrappedDisabled = null;
            if (wrappedDisabled != null)
            {
                OnStatusChanged(wrappedDisabled);
            }
        }

        private void ActionManager_StatusChangedEvent(ActionManagerBase sender, ActionManagerStatusEventArgs e)
        {
            if (e.CurrentStatus == ActionManagerStatusEventArgs.Status.Disabled && HoldsWrappedDisabled)
            {
                _wrappedDisabled = e;
                return;
            }
            OnStatusChanged(e);
        }
    }
}
