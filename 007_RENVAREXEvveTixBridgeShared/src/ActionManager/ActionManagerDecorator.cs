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

        public override void Execute()
        {
            _actionManager.Execute();
        }

        public override void Cleanup()
        {
            _actionManager.Cleanup();
        }

        private void ActionManager_StatusChangedEvent(ActionManagerBase sender, ActionManagerStatusEventArgs e)
        {
            OnStatusChanged(e);
        }
    }
}
