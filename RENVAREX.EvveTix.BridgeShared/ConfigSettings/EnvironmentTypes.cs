/*
 * Deployment environments a setting can target, each with a readable label in its Description
 * attribute. UNKNOWN is the zero value, so an unset field reads as UNKNOWN.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    /// <summary>
    /// CASANDBOX and CAPRODUCTION show as "Alternate Sandbox" and "Alternate Production" when
    /// labels come from Description.
    /// </summary>
    public enum EnvironmentTypes
    {
        [Description("Unknown")]
        UNKNOWN,
        [Description("Custom")]
        CUSTOM,
        [Description("Local Development")]
        LOCALDEV,
        [Description("QA")]
        QA,
        [Description("Sandbox")]
        SANDBOX,
        [Description("Production")]
        PRODUCTION,
        [Description("Alternate Sandbox")]
        CASANDBOX,
        [Description("Alternate Production")]
        CAPRODUCTION,
        [Description("Beta")]
        BETA
    }
}
