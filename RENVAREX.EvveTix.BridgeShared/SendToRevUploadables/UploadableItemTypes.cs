/*
 * Uploadable kinds; DEFAULT is the zero value, apart from file and folder.
 */
namespace RENVAREX.EvveTix.BridgeShared.SendToRevUploadables
{
    public enum UploadableItemTypes
    {
        DEFAULT,
        FILE,
        FOLDER
    }
}
