/*
 * Whether a workflow item is a file or folder; UNKNOWN is zero.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public enum WorkFlowItemTypes
    {
        UNKNOWN, 
        FILE,
        FOLDER
    }
}
