/*
 * Lists workflow stages with fixed numeric values, from CREATED through POSTPROCESSED, plus
 * CANCELLED and FAILED.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public enum WorkflowStatuses
    {
        CREATED = 0,
        PREPROCESSED = 1,
        PROCESSED = 2,
        POSTPROCESSED = 3,
        CANCELLED = 4,
        FAILED = 5
    }
}
