/*
 * Handler shape for item status changes, typed to a SendToRevQueue sender.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public delegate void ItemStatusChangedDelegate(SendToRevQueue sender, WorkFlowItemEventArgs e);

}
