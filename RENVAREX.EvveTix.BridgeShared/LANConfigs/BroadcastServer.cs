/*
 * Runs one cancellable task that sends the message to a UDP broadcast endpoint again and again.
 * The constructor builds the task around BroadcastData and sets the status to IDLE. Broadcast sets
 * BROADCASTING and starts the task, and CancelBroadcast signals the shared token and sets IDLE.
 * Between sends the task waits on the token's wait handle, so a cancel ends the wait at once
 * instead of after a full interval. The task itself never changes CurrentStatus.
 */
namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    using System;
    using System.Net.Sockets;
    using System.Net;
    using System.Text;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Threading;

    using log4net;
    
    /// <summary>
    /// Broadcasts a fixed message over UDP every BroadcastInterval seconds until cancelled; the
    /// task can be started only once.
    /// </summary>
    public class BroadcastServer
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(BroadcastServer).Name);
        ServerStatuses _currentStatus;
        BroadcastSettings _settings;
        CancellationTokenSource _cancellationTokenSource;
        CancellationToken _cancellationToken;
        Task _broadcastTask;
        String _messageData = String.Empty;

        /// <summary>
        /// Callers can set this too, so it holds whatever was assigned last, not the task's real
        /// state.
        /// </summary>
        public ServerStatuses CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
            set
            {
                _currentStatus = value;
            }
        }

        public BroadcastServer(BroadcastSettings settings, String messageData)
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            _settings = settings;
            _messageData = messageData;
            CurrentStatus = ServerStatuses.IDLE;
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            // The task and its token are made once here, so after CancelBroadcast this instance
            // cannot broadcast again.
            _broadcastTask = new Task(() => { BroadcastData(); }, _cancellationToken);
        }

        /// <summary>Initiates broadcasting.</summary>
        public void Broadcast()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            // The status is set before Start, so it reads BROADCASTING even when Start throws.
            // That happens on a second call, or after CancelBroadcast, with
            // InvalidOperationException.
            CurrentStatus = ServerStatuses.BROADCASTING;
            _broadcastTask.Start();
        }

        /// <summary>Cancels broadcasting.</summary>
        public void CancelBroadcast()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            // This wakes the wait in BroadcastData. IDLE is set at once, possibly before the task
            // has closed its socket.
            _cancellationTokenSource.Cancel();
            CurrentStatus = ServerStatuses.IDLE;
        }

        private void BroadcastData()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            // These setup steps are outside the try, so a failure here, such as an address that
            // does not parse, faults the task instead of being logged.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            IPEndPoint iepBroadcast = new IPEndPoint(IPAddress.Parse(_settings.BroadcastAddress), _settings.BroadcastPort);

            // ASCII encoding turns any non-ASCII character in the message into a question mark.
            byte[] sendBytesBuffer = Encoding.ASCII.GetBytes(_messageData);

            try
            {
                do
                {
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        logMessage = String.Format("Task cancellation was requested.");
                        _Logger.Info(logMessage);
                        // Cancellation ends the loop by throwing, and the catch below logs it as
                        // an error.
                        _cancellationToken.ThrowIfCancellationRequested();
                    }

                    logMessage = String.Format("Sending data at {0} and BroadcastInterval is {1}.", DateTime.Now, _settings.BroadcastInterval);
                    _Logger.Info(logMessage);
                    socket.SendTo(sendBytesBuffer, iepBroadcast);
                    // The wait is BroadcastInterval times 1000 ms, for example 10 gives 10000 ms.
                    // WaitOne returns true on cancel, which ends the loop. An interval of 0 means
                    // no pause between sends, and a negative one makes WaitOne throw
                    // ArgumentOutOfRangeException, which the catch logs.
                    logMessage = String.Format("Data sent, now waiting at {0}...", DateTime.Now);
                    _Logger.Info(logMessage);

                } while (!_cancellationToken.WaitHandle.WaitOne(_settings.BroadcastInterval * 1000));

                logMessage = String.Format("Task cancellation was requested.");
                _Logger.Info(logMessage);
                // This is reached only after a cancel, so it always throws
                // OperationCanceledException. The catch below swallows it, so the task finishes as
                // RanToCompletion rather than Canceled.
                _cancellationToken.ThrowIfCancellationRequested();
            }
            catch (Exception ex)
            {
                 _Logger.Error(ex);
            }
            finally
            {
                // Runs after a cancel and after a send failure alike.
                socket.Close();
            }
        }
    }
}
