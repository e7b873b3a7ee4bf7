namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// What every extension does: report its status, and run IsConfigured / Configure /
    /// Initialize / Execute / Cleanup when the host calls them.
    /// </summary>
    public abstract class AppExtensionBase
    {
        public event ExtensionStatusChangedDelegate ExtensionStatusChanged;

        protected virtual void OnExtensionStatusChanged(StatusChangedEventArgs e)
        {
            if (ExtensionStatusChanged != null)
                ExtensionStatusChanged(this, e);
        }

        public abstract bool IsConfigured();
        public abstract void Configure();
        public abstract void Initialize();
        public abstract void Execute();
        public abstract void Cleanup();
    }
}
