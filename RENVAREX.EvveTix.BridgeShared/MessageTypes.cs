namespace RENVAREX.EvveTix.BridgeShared
{
    /// <summary>
    /// The kind of a message shown in the activity log and in the tray's balloon tips.
    /// </summary>
    public enum MessageTypes
    {
        Information,
        Error,
        Success,
        Process
    }
}
