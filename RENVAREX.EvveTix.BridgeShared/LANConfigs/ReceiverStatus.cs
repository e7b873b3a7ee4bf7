/*
 * Receiver lifecycle states, starting from IDLE as the zero value.
 */
namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    public enum ReceiverStatus
    {
        IDLE,
        LISTENING,
        CANCELING,
        DATARECEIVED
    }
}
