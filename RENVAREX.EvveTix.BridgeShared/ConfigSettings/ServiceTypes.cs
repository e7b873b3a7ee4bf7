/*
 * Service kinds a setting belongs to, with UNKNOWN as the zero default.
 */
using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public enum ServiceTypes
    {
        [Description("Unknown")]
        UNKNOWN,
        [Description("Bridge")]
        BRIDGE,
        [Description("Device")]
        DEVICE
    }
}
