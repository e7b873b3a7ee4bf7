namespace RENVAREX.EvveTix.BridgeManager
{
    /// <summary>
    /// Environment Types.
    /// </summary>
    public enum EnvironmentTypesEnum
    {
        /// <summary>
        /// Local Development
        /// </summary>
        LocalDev = 0,

        /// <summary>
        /// QA Environment
        /// </summary>
        QA = 1,

        /// <summary>
        /// Sandbox Environment
        /// </summary>
        Sandbox = 2,

        /// <summary>
        /// Production Environment
        /// </summary>
        Production = 3
    }
}
