/*
 * Outcome of validating settings; UNKNOWN, the zero default, means validation has not settled.
 */
using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public enum ValidationStatusTypes
    {
        [Description("Unknown")]
        UNKNOWN,
        [Description("Valid")]
        VALID,
        [Description("Invalid")]
        INVALID
    }
}
