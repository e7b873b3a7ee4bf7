namespace RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs
{
    /// <summary>
    /// The scope extension settings are stored under. Extension settings are kept for all users
    /// (so LANConfigs can hand them out); the other names are the ones the extensions use for
    /// that same scope.
    /// </summary>
    public enum SettingTypes
    {
        AllUsers = 0,
        System = AllUsers,
        Configuration = AllUsers,
        ExtensionApplication = AllUsers,
        Prod = AllUsers,
        Production = AllUsers,
        Site = AllUsers
    }
}
