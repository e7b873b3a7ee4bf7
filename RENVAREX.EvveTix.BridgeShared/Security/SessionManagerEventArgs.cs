/*
 * Event data for SessionManager.StatusChanged: a session status and a text message. SessionManager
 * raises it with AUTHENTICATED or TIMEDOUT.
 */
namespace RENVAREX.EvveTix.BridgeShared.Security
{
    using System;

    public class SessionManagerEventArgs : EventArgs
    {
        public enum SessionStatus
        {
            UNKNOWN = 0,
            AUTHENTICATED = 1,
            TIMEDOUT = 2
        }

        public SessionStatus CurrentStatus { get; set; }
        public String Message { get; set; }

        public SessionManagerEventArgs(SessionStatus status, String message)
        {
            CurrentStatus = status;
            Message = message;
        }
    }
}
