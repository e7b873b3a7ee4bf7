/*
 * Broadcasts one fixed ASCII payload of delimited URIs over UDP, again and again, to the address
 * and port held in LANConfigSettings. The constructor stores the settings and payload and creates,
 * but does not start, a background thread that runs sendData. Advertise starts that thread and
 * StopAdvertising aborts it. A Thread can be started only once, so each instance can advertise
 * once. Inside the loop every send is followed by a sleep of the configured interval in seconds,
 * or 60 seconds when the interval is zero or negative. Any exception ends the loop and is logged
 * rather than rethrown, and the socket is always closed.
 */
namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    using System;
    using System.Net.Sockets;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Reflection;

    using log4net;
    using RENVAREX.EvveTix.BridgeShared.LANConfigs;

    public class BroadcastConfigServer
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(BroadcastConfigServer).Name);

        private LANConfigSettings _lanConfigSettings;
        private Thread _workerThread;
        /// <summary>
        /// The payload sent in every datagram, fixed at construction.
        /// </summary>
        private String _delimitedUris = String.Empty;

        public BroadcastConfigServer(LANConfigSettings lanConfigSettings, String delimitedUris)
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            _lanConfigSettings = lanConfigSettings;
            _delimitedUris = delimitedUris;

            // IsBackground is set so this endless sending loop never keeps the process alive after
            // the foreground threads end.
            _workerThread = new Thread(this.sendData);
            _workerThread.IsBackground = true;
        }

        public void Advertise()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            _workerThread.Start();
        }

        public void StopAdvertising()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);
            _workerThread.Abort();
        }

        private void sendData()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            Socket socket = null;
            try
            {
                if (_lanConfigSettings != null)
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    // Sending to a broadcast address is refused unless the Broadcast option is
                    // enabled on the socket.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    // IPAddress.Parse throws FormatException on a malformed address. The catch
                    // below only logs it, so the thread ends without sending anything.
                    IPEndPoint iepBroadcast = new IPEndPoint(IPAddress.Parse(_lanConfigSettings.LANConfigBroadcastAddress), _lanConfigSettings.LANConfigBroadcastPort);

                    // The payload is encoded once, before the loop. Any non-ASCII character in the
                    // URIs is sent as '?'.
                    byte[] sendBytesBuffer = Encoding.ASCII.GetBytes(_delimitedUris);

                    while (true)
                    {
                        socket.SendTo(sendBytesBuffer, iepBroadcast);
                        if (_lanConfigSettings.LANConfigBroadcastInterval > 0)
                        {
                            // The interval is in seconds, so a setting of 10 sleeps 10 * 1000 =
                            // 10000 ms between datagrams.
                            Thread.Sleep(_lanConfigSettings.LANConfigBroadcastInterval * 1000);
                        }
                        else
                        {
                            Thread.Sleep(60 * 1000); //Sleep for 60 seconds if the setting is ZERO.
                        }
                    }
                }
                else
                {
                    logMessage = "The _lanConfigSettings object is null";
                    _Logger.Error(logMessage);
                    // This exception is caught by the catch block of the same method, so it is
                    // only logged. The caller of Advertise never sees it.
                    throw new ArgumentException(logMessage);
                }
            }
            catch (Exception ex)
            {
                // A failed send, a parse error or the ThreadAbortException raised by
                // StopAdvertising all end up here. The thread then finishes after the finally
                // block closes the socket.
                logMessage = String.Format("{0}.{1} exception: {2}-{3}",
                    MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name,
                    ex.Source, ex.Message);
                _Logger.Error(logMessage);
            }
            finally
            {
                if (socket != null)
                {
                    socket.Close();
                }
            }
        }
    }
}
