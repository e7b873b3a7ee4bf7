using System;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// The status of an action manager and a message for the activity log. Disabled is the last
    /// status of a cycle: the main window stops listening to the manager when it sees it.
    /// </summary>
    public class ActionManagerStatusEventArgs : EventArgs
    {
        public enum Status
        {
            Begin,
            Complete,
            Reconfigured,
            Ready,
            Disabled,
            Running,
            Listening,
            InError
        }

        private Status _currentStatus;
        public Status CurrentStatus
        {
            get { return _currentStatus; }
        }

        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }
        }

        public ActionManagerStatusEventArgs(Status status, string message)
        {
            _currentStatus = status;
            _message = message;
        }
    }
}
