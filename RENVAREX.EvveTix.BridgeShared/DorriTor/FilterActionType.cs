/*
 * Whether a filter that matches a file allows or blocks its upload.
 */
namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public enum FilterActionType
    {
        UPLOAD,
        DONTUPLOAD
    }
}
