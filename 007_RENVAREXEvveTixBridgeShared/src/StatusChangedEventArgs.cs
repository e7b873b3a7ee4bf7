using System;

namespace RENVAREX.EvveTix.BridgeShared
{
  public class StatusChangedEventArgs : EventArgs
  {
    public enum eStatus
    {
      UNKNOWN = 0,
      WORKITEMCREATED = 1,
      ISCONFIGURED = 2,
      CONFIGURING = 3,
      CANEXECUTE = 4,
      CANCELLED = 5,
      INITIALIZED = 6,
      EXECUTING = 7,
      EXECUTED = 8,
      CLEANEDUP = 9,
      EXCEPTION = 10,
      AWAITINGINPUT = 11
    }

    private eStatus _currentStatus;
    public eStatus CurrentStatus
    {
      get { return _currentStatus; }
    }

    public StatusChangedEventArgs(eStatus status, string message)
    {
      _currentStatus = status;
      _message = message;
    }

    private string _message = string.Empty;
    public string Message
    {
      get { return _message; }
    }
  }
}
