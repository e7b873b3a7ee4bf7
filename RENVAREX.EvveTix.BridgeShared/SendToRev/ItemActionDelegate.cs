/*
 * Same signature as ActionRequestedDelegate, so one method can serve both.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public delegate void ItemActionDelegate(object sender, SendToRevUploadables.ActionRequestedEventArgs args);

}
