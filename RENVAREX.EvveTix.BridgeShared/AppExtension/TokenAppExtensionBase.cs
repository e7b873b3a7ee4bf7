using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// An extension run for a token: the host calls CanExecute with the token's search response,
    /// then Initialize, Execute and Cleanup. Its settings are held by its ConfigManager.
    /// </summary>
    public abstract class TokenAppExtensionBase : AppExtensionBase
    {
        public TokenAppExtensionBase()
        {
        }

        public abstract ConfigManager ConfigManager { get; set; }

        public abstract bool CanExecute(SharedConfigSettings sharedConfigSettings, searchTokenResponse tokenResponseMessage, AppExtRuntimeContext context);
    }
}
