/*
 * Who owns a profile, system or user; UNKNOWN is the zero default.
 */
using System.ComponentModel;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public enum ProfileType 
    { 
        [Description("Unknown")]
        UNKNOWN, 
        [Description("System")]
        SYSTEM, 
        [Description("User")]
        USER 
    }
}
