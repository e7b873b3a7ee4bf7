/*
 * Statuses a workflow item moves through. Members run from CREATED through metadata, uploading,
 * optional pause, completion and post-processing to FINISHED, with CANCELLED and ERROR at the end.
 * Each Description equals the member name.
 */
using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    /// <summary>
    /// CREATED is the zero value, so a new item without an explicit status starts as CREATED.
    /// </summary>
    public enum WorkflowItemStatuses
    {
        [Description("CREATED")]
        CREATED,
        [Description("METADATANEEDED")]
        METADATANEEDED,
        [Description("METADATACOMPLETE")]
        METADATACOMPLETE,
        [Description("SENDTOREVUPLOADING")]
        SENDTOREVUPLOADING,
        [Description("SENDTOREVPAUSED")]
        SENDTOREVPAUSED,
        [Description("SENDTOREVCOMPLETED")]
        SENDTOREVCOMPLETED,
        [Description("POSTPROCESSNEEDED")]
        POSTPROCESSNEEDED,
        [Description("FINISHED")]
        FINISHED,
        [Description("CANCELLED")]
        CANCELLED,
        [Description("ERROR")]
        ERROR
    }
}
