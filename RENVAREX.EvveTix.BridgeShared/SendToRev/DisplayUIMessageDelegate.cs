/*
 * Callback that hands a plain message string to the UI.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public delegate void DisplayUIMessageDelegate(string msg);

}
