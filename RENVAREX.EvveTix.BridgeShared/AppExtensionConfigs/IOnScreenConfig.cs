namespace RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs
{
    /// <summary>
    /// The configuration control an extension shows in the configuration window. Initialize
    /// receives the ConfigManager whose SettingsForEdit the control edits.
    /// </summary>
    public interface IOnScreenConfig
    {
        ConfigManager ConfigManager { get; set; }

        void Initialize(ConfigManager configManager);
    }
}
