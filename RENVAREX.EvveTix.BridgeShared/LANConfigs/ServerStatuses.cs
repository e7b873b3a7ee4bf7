/*
 * Broadcast server states; UNKNOWN is the zero default.
 */
namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    public enum ServerStatuses
    {
        UNKNOWN,
        BROADCASTING,
        IDLE
    }
}
