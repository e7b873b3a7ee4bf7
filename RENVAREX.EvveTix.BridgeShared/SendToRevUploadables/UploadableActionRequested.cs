/*
 * Handler shape through which an uploadable asks for an action.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRevUploadables
{
    public delegate void UploadableActionRequested(object sender, ActionRequestedEventArgs args);

}
