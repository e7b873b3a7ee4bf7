/*
 * Whether something has been tested; UNKNOWN is the zero default, before either is known.
 */
using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public enum TestingStatusTypes
    {
        [Description("Unknown")]
        UNKNOWN,
        [Description("Tested")]
        TESTED,
        [Description("Not Tested Yet")]
        NOTTESTED
    }
}
