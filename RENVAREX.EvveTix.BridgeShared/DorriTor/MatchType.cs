/*
 * How a filter's text is compared: by file type, prefix or suffix.
 */
namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public enum MatchType
    {
        FILETYPE,
        STARTSWITH,
        ENDSWITH
    }
}
