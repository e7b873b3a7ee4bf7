/*
 * Waits for a single UDP datagram on a configured port and exposes its text. BeginListen calls
 * PrepareToListen, which creates a fresh CancellationTokenSource and an unstarted Task, and then
 * starts that task. The task runs ListenForBroadcast on a pool thread. That method binds to every
 * local IPv4 address on BroadcastPort and blocks in ReceiveFrom until one datagram arrives. It
 * stores the ASCII text in DataReceived, raises ReceivedDataEvent and then calls ListenCanceled,
 * which disposes the socket and sets Status back to IDLE. CancelListen cancels the token and
 * disposes the socket, and disposing the socket interrupts a blocked ReceiveFrom.
 */
namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    using System;
    using System.Net.Sockets;
    using System.Net;
    using System.Text;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    using log4net;

    public class BroadcastReceiver
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(BroadcastReceiver).Name);
        BroadcastSettings _settings;
        /// <summary>
        /// Holds the text of the most recent datagram; it stays empty until one has been received.
        /// </summary>
        String _dataReceived = String.Empty;
        ReceiverStatus _status;
        CancellationTokenSource _cancellationTokenSource;
        CancellationToken _cancellationToken;
        Task _receiverTask;
        /// <summary>
        /// Created inside the listening task and disposed by ListenCanceled, which may run on the
        /// caller's thread through CancelListen.
        /// </summary>
        Socket _remoteServers;

        public event ReceivedDataDelegate ReceivedDataEvent;

        public String DataReceived
        {
            get
            {
                return _dataReceived;
            }
        }

        public ReceiverStatus Status
        {
            get
            {
                return _status;
            }
        }

        public BroadcastReceiver(BroadcastSettings settings)
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            _settings = settings;
        }

        public void BeginListen()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            // A new token source and task are built on every call, so listening can begin again
            // after a cancel or after a datagram has been received.
            PrepareToListen();

            try
            {
                _receiverTask.Start();
            }
            catch (AggregateException aex)
            {
                _Logger.Error(aex);
                if (aex.InnerException is OperationCanceledException)
                    ListenCanceled();
            }
            catch (OperationCanceledException oce)
            {
                _Logger.Error(oce);
                ListenCanceled();
            }
        }

        /// <summary>
        /// This must follow BeginListen, because the token source it cancels is created there.
        /// </summary>
        public void CancelListen()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            _status = ReceiverStatus.CANCELING;
            _cancellationTokenSource.Cancel();
            // Disposing the socket here makes a ReceiveFrom that is blocked in the task throw
            // SocketException. The task then logs a warning and calls ListenCanceled again, which
            // leaves Status at IDLE.
            ListenCanceled();
        }

        private void ListenCanceled()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            if (_remoteServers != null)
            {
                if (_remoteServers.Connected) { _remoteServers.Disconnect(true); }
                // Disposing an unbound or already disposed socket is harmless here; the field is
                // not cleared, so later calls dispose the same object again.
                _remoteServers.Dispose();
            }

            _status = ReceiverStatus.IDLE;
        }

        private void PrepareToListen()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            _receiverTask = new Task(() => { ListenForBroadcast(); }, _cancellationToken);
        }

        private void ListenForBroadcast()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            try
            {
                if (_cancellationToken.IsCancellationRequested)
                {
                    logMessage = "Inside ListenForBroadcast and cancellation was requested...";
                    _Logger.Info(logMessage);
                    ListenCanceled();
                }

                // Set before the socket is created, so Status reads LISTENING while the receive is
                // blocked.
                _status = ReceiverStatus.LISTENING;

                _remoteServers = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // IPAddress.Any accepts datagrams that arrive on any local IPv4 interface at this
                // port.
                IPEndPoint ipep = new IPEndPoint(IPAddress.Any, _settings.BroadcastPort);
                EndPoint endPoint = ipep;
                // Bind throws SocketException when the port is already in use. The warning handler
                // below logs it and resets Status to IDLE.
                _remoteServers.Bind(ipep);

                // A datagram larger than 1024 bytes fills the buffer with its first part, the rest
                // is lost, and ReceiveFrom throws SocketException.
                byte[] data = new byte[1024];
                // endPoint starts as the local endpoint and is replaced with the sender's address
                // and port.
                int recv = _remoteServers.ReceiveFrom(data, ref endPoint);
                // Only the recv bytes actually received are decoded, so leftover buffer space adds
                // no trailing characters.
                _dataReceived = Encoding.ASCII.GetString(data, 0, recv);

                logMessage = String.Format("Broadcast Server discovered at: {0}", ((IPEndPoint)endPoint).Address);
                _Logger.Info(logMessage);
                logMessage = String.Format("Data received: {0}", _dataReceived);
                _Logger.Info(logMessage);

                // Handlers receive null as the EventArgs and should read DataReceived from the
                // sender instead.
                OnDataReceived(null);

                // Only one datagram is handled per BeginListen; after this the socket is gone and
                // Status is IDLE.
                ListenCanceled();
            }
            catch (SocketException soex)
            {
                _Logger.Warn(soex);
                ListenCanceled();
            }
            catch (AggregateException aex)
            {
                _Logger.Error(aex);
                if (aex.InnerException is OperationCanceledException)
                    ListenCanceled();
            }
            catch (OperationCanceledException oce)
            {
                _Logger.Error(oce);
                ListenCanceled();
            }
        }

        /// <summary>
        /// Status becomes DATARECEIVED before the handlers run. The handlers run on the listening
        /// task's thread, and ListenCanceled sets Status to IDLE as soon as they return.
        /// </summary>
        protected void OnDataReceived(EventArgs e)
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            _status = ReceiverStatus.DATARECEIVED;
            // The delegate is copied first, so an unsubscribe on another thread cannot leave it
            // null between the check and the call.
            ReceivedDataDelegate handler = ReceivedDataEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
