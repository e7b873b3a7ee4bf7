/*
 * Gives the decorator chain a plain start: ExecuteAction stays the base's empty one, and every
 * wrapped status, Disabled included, is passed on at once.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// The start without an action: only the wrapped manager runs.
    /// </summary>
    public class DefaultActionManagerDecorator : ActionManagerDecorator
    {
        public DefaultActionManagerDecorator(ActionManagerBase actionManager, SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
            : base(actionManager, sharedConfigSettings, runtimeContext)
        {
        }

        /// <summary>
        /// False, because no run of its own follows that the wrapped Disabled would have to wait
        /// for.
        /// </summary>
        protected override bool HoldsWrappedDisabled
        {
            get { return false; }
        }
    }
}
