/*
 * Carries one status value and a message for status-change events, and both are set once by the
 * constructor and only read afterwards. The status enum holds twelve distinct values, and the
 * remaining names are aliases that share those values.
 */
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
      AWAITINGINPUT = 11,

      // Names the extensions raise, each standing for one of the statuses above.
      IS_CONFIGURED = ISCONFIGURED,
      /// <summary>
      /// Aliases share numbers, so a received status cannot show which name was raised, and
      /// ToString on a shared value may return any of its names.
      /// </summary>
      IsConfigured = ISCONFIGURED,
      ExtensionIsConfigured = ISCONFIGURED,
      OtherStatus = ISCONFIGURED,
      /// <summary>
      /// Log-level names map onto lifecycle steps: Verbose gives 2, Debug gives 3, Info gives 4 and
      /// Error gives 10.
      /// </summary>
      Verbose = ISCONFIGURED,
      Ready = ISCONFIGURED,
      Configure = CONFIGURING,
      Configuring = CONFIGURING,
      ConfiguringExtension = CONFIGURING,
      ConfigStatus = CONFIGURING,
      Debug = CONFIGURING,
      CanExecute = CANEXECUTE,
      CAN_EXECUTE = CANEXECUTE,
      CanExecuteSucceeded = CANEXECUTE,
      ExtensionCanExecute = CANEXECUTE,
      READYFOREXECUTE = CANEXECUTE,
      Configured = CANEXECUTE,
      Done = CANEXECUTE,
      Info = CANEXECUTE,
      Initialize = INITIALIZED,
      Initialized = INITIALIZED,
      Initializing = INITIALIZED,
      ExtensionInitialized = INITIALIZED,
      StartProcessing = INITIALIZED,
      Loaded = INITIALIZED,
      Executing = EXECUTED,
      ExecuteSucceeded = EXECUTED,
      ExtensionExecuted = EXECUTED,
      EndProcessing = EXECUTED,
      Complete = EXECUTED,
      Cleanup = CLEANEDUP,
      CleanUp = CLEANEDUP,
      ExtensionWasCleanedup = CLEANEDUP,
      COMPLETED = CLEANEDUP,
      EndProcess = CLEANEDUP,
      Closed = CLEANEDUP,
      Error = EXCEPTION,
      ERROR = EXCEPTION,
      CanExecuteException = EXCEPTION,
      ExecuteException = EXCEPTION,
      ItemAdded = WORKITEMCREATED,
      ItemCancelled = CANCELLED
    }

    private eStatus _currentStatus;
    public eStatus CurrentStatus
    {
      get { return _currentStatus; }
    }

    /// <summary>
    /// The field initializer runs first, so the message passed here, even null, replaces the
    /// empty-string default.
    /// </summary>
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
