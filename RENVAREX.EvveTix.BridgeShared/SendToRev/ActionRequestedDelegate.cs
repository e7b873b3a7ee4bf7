/*
 * Handler shape carrying ActionRequestedEventArgs from the SendToRevUploadables namespace.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public delegate void ActionRequestedDelegate(object sender, SendToRevUploadables.ActionRequestedEventArgs args);

}
