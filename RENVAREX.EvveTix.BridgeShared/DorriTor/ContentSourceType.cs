/*
 * Where content comes from; GENERAL is labelled "See All Files" rather than by its name.
 */
using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public enum ContentSourceType
    {
        [Description("Unknown")]
        UNKNOWN,
        [Description("Device")]
        DEVICE,
        [Description("See All Files")]
        GENERAL
    }
}
