using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.SendToRevUploadables
{
    /// <summary>
    /// The Description strings equal the member names. Compared with WorkflowItemStatuses, this
    /// enum adds EDITING, DELETED and DELETEFAILED, and it names the upload states UPLOADING,
    /// UPLOADINGPAUSED and UPLOADCOMPLETE. The two enums are separate types with different numeric
    /// values, so converting between them has to go by name or by explicit mapping, never by
    /// casting the integer. Because the values follow declaration order, adding a member in the
    /// middle shifts every value after it.
    /// </summary>
    public enum UploadableStatuses
    {
        //--Created status
        [Description("CREATED")]
        CREATED,
        //--MetaDataNeeded status
        [Description("METADATANEEDED")]
        METADATANEEDED,
        //--Editing status
        [Description("EDITING")]
        EDITING,
        //--MetaDataComplete status
        [Description("METADATACOMPLETE")]
        METADATACOMPLETE,
        //--Uploading status
        [Description("UPLOADING")]
        UPLOADING,
        //--UploadingPaused status
        [Description("UPLOADINGPAUSED")]
        UPLOADINGPAUSED,
        //--UploadComplete status
        [Description("UPLOADCOMPLETE")]
        UPLOADCOMPLETE,
        //--Deleted status
        [Description("DELETED")]
        DELETED,
        //--DeleteFailed status
        [Description("DELETEFAILED")]
        DELETEFAILED,
        //--Finished status
        [Description("FINISHED")]
        FINISHED,
        //--Cancelled status
        [Description("CANCELLED")]
        CANCELLED,
        //--Error status
        [Description("ERROR")]
        ERROR
    }
}
