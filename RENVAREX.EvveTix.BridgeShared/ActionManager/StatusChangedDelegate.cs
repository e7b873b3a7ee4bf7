/*
 * Signature of handlers that receive an action manager's status reports.
 */
namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    public delegate void StatusChangedDelegate(ActionManagerBase sender, ActionManagerStatusEventArgs e);
}
