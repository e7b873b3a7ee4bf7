/*
 * Signature of handlers that receive status reports raised by an extension.
 */
namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    public delegate void ExtensionStatusChangedDelegate(object sender, StatusChangedEventArgs e);
}
