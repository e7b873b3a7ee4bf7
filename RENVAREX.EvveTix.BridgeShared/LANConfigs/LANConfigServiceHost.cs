/*
 * Hosts the LAN configuration service on this PC over WCF, on both HTTP and net.tcp. The
 * constructor picks the local IPv4 address, which is either the configured one or the first IPv4
 * address of the host name. It then builds one ServiceHost with a base address per transport and
 * the same relative endpoint on each, and throws when no address is found. StartService,
 * StopService and AbortService open, close or abort that host, and DelimitedUris lists its base
 * addresses for the broadcaster.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;

namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    public class LANConfigServiceHost
    {
        #region fields
        private LANConfigSettings _lanConfigSettings;
        private ServiceHost _host;

        // Dependencies....
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(LANConfigServiceHost).Name);
        #endregion fields

        #region properties
        public string DelimitedUris
        {
            get
            {
                string outDelimitedUris = string.Empty;
                foreach (Uri uri in _host.BaseAddresses)
                {
                    if (outDelimitedUris.Length > 0)
                        outDelimitedUris += @"|";

                    outDelimitedUris += uri.OriginalString;
                }
                return outDelimitedUris;
            }
        }

        private IPAddress LocalIPV4Address
        {
            get
            {
                // A configured address takes priority and must parse as an IP address, or
                // IPAddress.Parse throws.
                if (!string.IsNullOrEmpty(_lanConfigSettings.LANConfigServiceAddress))
                    return IPAddress.Parse(_lanConfigSettings.LANConfigServiceAddress);

                // Gives null when no network is available or when the host name resolves to no
                // IPv4 address.
                return NetworkInterface.GetIsNetworkAvailable() ?
                                        Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork) : null;
            }
        }
        #endregion properties

        #region constructors
        public LANConfigServiceHost(LANConfigSettings lanConfigSettings)
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            _lanConfigSettings = lanConfigSettings;

            // The property is evaluated again on each use, so the DNS lookup can run several times
            // within this constructor.
            if (LocalIPV4Address != null && !string.IsNullOrEmpty(LocalIPV4Address.ToString()))
            {
                _host = new ServiceHost(typeof(LANConfigServiceV1), 
                                        new Uri(string.Format("http://{0}:{1}", LocalIPV4Address, _lanConfigSettings.HTTPServicePort)), 
                                        new Uri(string.Format("net.tcp://{0}:{1}", LocalIPV4Address, _lanConfigSettings.NETTcpServicePort)));
                // The receiver calls the advertised base address with this suffix.
                _host.AddServiceEndpoint(typeof(ILANConfigService), new BasicHttpBinding(), "services/evvetix/lanconfigs/v1");
                _host.AddServiceEndpoint(typeof(ILANConfigService), new NetTcpBinding(), "services/evvetix/lanconfigs/v1");
            }
            else
            {
                outInfo = "The PC isn't currently connected to the network.";
                _Logger.Error(outInfo);
                // The single-string constructor of ArgumentNullException takes a parameter name,
                // so the message text is passed in that place.
                throw new ArgumentNullException(outInfo);
            }
        }
        #endregion constructors

        #region methods
        public void StartService()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            // Open starts listening on both base addresses of the host.
            _host.Open();
        }

        public void StopService()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            _host.Close();
        }

        public void AbortService()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            // Abort drops the host at once without waiting for calls in progress, unlike Close.
            _host.Abort();
        }
        #endregion methods
    }
}
