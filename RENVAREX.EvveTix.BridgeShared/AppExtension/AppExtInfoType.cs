namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// One installed extension as listed in AppExtensions.json. AppExtBaseClassName holds the name
    /// of the base class the extension derives from and is compared with the TokenAppExtBase and
    /// LocalAppExtBase settings.
    /// </summary>
    public class AppExtInfoType
    {
        public string AssemblyName { get; set; }
        public string AppExtClassName { get; set; }
        public string AppExtBaseClassName { get; set; }
        public string TitleName { get; set; }
    }
}
