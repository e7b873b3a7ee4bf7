/*
 * Shared session-manager vocabulary: the authentication outcome, whether a resource needs a
 * session, and the session timer's state. Each enum starts at Unknown.
 */
using System;

namespace RENVAREX.EvveTix.BridgeShared.Security
{
    public enum AuthenticationStatuses
    {
        Unknown,
        Authenticated,
        Error,
        TimedOut
    }

    public enum ResourceTypes
    {
        Unknown,
        Anonymous,
        Secured
    }

    public enum SessionTimerStatuses
    {
        Unknown,
        Running,
        Paused,
        TimedOut
    }

    /// <summary>
    /// The two timeout handlers share one signature; StatusChangedHandler carries
    /// SessionManagerEventArgs instead.
    /// </summary>
    public delegate void SessionTimedOutHandler(object sender, EventArgs e);
    public delegate void StatusChangedHandler(object sender, SessionManagerEventArgs e);
    public delegate void TimedOutHandler(object sender, EventArgs e);
}
