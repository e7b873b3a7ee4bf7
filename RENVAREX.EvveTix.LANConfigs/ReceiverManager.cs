/*
 * Pulls configuration files from a LAN server onto this machine and can stop a local application
 * by process name. The constructor loads settings from a mapped config file.
 * DiscoverBroadcastingConfigServer then waits for one UDP broadcast listing server URIs,
 * RequestRemoteConfigFiles opens a net.tcp channel and fetches the file list,
 * BackupLocalConfigFiles copies matching local files, and ReplaceLocalConfigFiles downloads and
 * overwrites them. These steps share _Uris, _svcClient and _list, so they must run in that order.
 * Every public method except ShutDownMainApp logs a failure and rethrows it.
 */
namespace RENVAREX.EvveTix.LANConfigs
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Diagnostics;
    using System.Reflection;
    using log4net;
    using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
    using RENVAREX.EvveTix.BridgeShared.LANConfigs;

    public class ReceiverManager
    {
        /// <summary>
        /// Entries of the last broadcast, split on "|"; null until discovery has received a
        /// datagram.
        /// </summary>
        private string[] _Uris;
        private const string _addressSuffix = "/services/evvetix/lanconfigs/v1";
        /// <summary>
        /// Created by RequestRemoteConfigFiles and reused by ReplaceLocalConfigFiles for the
        /// per-file downloads.
        /// </summary>
        private ILANConfigService _svcClient;
        /// <summary>
        /// Server's file list; backup and replace do nothing while it is null or empty.
        /// </summary>
        private List<ConfigFileInfo> _list;
        private string _dataReceived = string.Empty;

        private static ILog _Logger = LogManager.GetLogger(typeof(ReceiverManager).Name);
        /// <summary>
        /// Supplies the broadcast port and the application name used by ShutDownMainApp.
        /// </summary>
        private LANConfigSettings _lanConfigSettings;


        /// <summary>
        /// No exception from loading the settings is caught here, so any failure leaves the
        /// constructor.
        /// </summary>
        public ReceiverManager()
        {
            string methodFunction = string.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodFunction);

            InitializeLocalObjects();
        }

        private void InitializeLocalObjects()
        {
            // The file name comes from the running application's own app settings and is resolved
            // against the install folder.
            string currentConfigurationFilename = ConfigurationManager.AppSettings["LANConfigsFilename"];

            FileInfo configFileInfo = new FileInfo(Path.Combine(ConfigHelper.GetInstalledAppPath(), currentConfigurationFilename));
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configFileInfo.FullName;

            string configLogMsg = string.Format("This config file's fullname is: {0}", configFileInfo.FullName);
            _Logger.Info(configLogMsg);

            Configuration configFile = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            _lanConfigSettings = new LANConfigSettings(configFile);
            _Logger.Info("InitializeMainWindow just after setting _configSettings.");
        }

        /// <summary>
        /// Stops processes named after the configured application, but only if one of them has a
        /// main module path containing that name.
        /// </summary>
        public void ShutDownMainApp()
        {
            string methodFunction = string.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodFunction);

            try
            {
                _Logger.Info(string.Format("Check if {0} is currently running", _lanConfigSettings.RevIntegratorforImagingAppName));
                // Reading MainModule can throw for processes this account may not inspect; the
                // catch below only logs, so the caller never sees a failure.
                var runningProcess = Process.GetProcessesByName(_lanConfigSettings.RevIntegratorforImagingAppName)
                                            .FirstOrDefault(p => p.MainModule.FileName.Contains(_lanConfigSettings.RevIntegratorforImagingAppName));

                if (runningProcess != null)
                {
                    _Logger.Info(string.Format("{0} is currently running, the process will be terminated.", _lanConfigSettings.RevIntegratorforImagingAppName));
                    // The list is fetched again, so every same-named process is killed, not just
                    // the one that passed the path test.
                    Process[] processes = Process.GetProcessesByName(_lanConfigSettings.RevIntegratorforImagingAppName);
                    if (processes != null && processes.Length > 0)
                    {
                        foreach (Process process in processes)
                        {
                            process.Kill();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                methodFunction = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);
                _Logger.Error(methodFunction);
            }
        }

        /// <summary>
        /// ReceiveFrom blocks with no timeout until one datagram reaches the configured port on any
        /// local IPv4 address.
        /// </summary>
        public void DiscoverBroadcastingConfigServer()
        {
            string methodFunction = string.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodFunction);

            try
            {
                // Create new UDP socket.
                Socket listeningSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // Bind to local port.
                int listeningPort = _lanConfigSettings.LANConfigBroadcastPort;
                IPEndPoint listeningIPEndPoint = new IPEndPoint(IPAddress.Any, listeningPort);
                EndPoint listeningEndPoint = listeningIPEndPoint;
                listeningSocket.Bind(listeningEndPoint);

                byte[] data = new byte[1024];
                int receivedByteCount = listeningSocket.ReceiveFrom(data, ref listeningEndPoint);
                _dataReceived = Encoding.ASCII.GetString(data, 0, receivedByteCount);
                // Example: a payload of the form A|B|| yields two entries, A and B, because empty
                // parts are dropped.
                _Uris = _dataReceived.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                // ReceiveFrom replaced the endpoint with the sender's address, which is what gets
                // logged.
                IPEndPoint senderIPEndPoint = listeningEndPoint as IPEndPoint;
                methodFunction = string.Format("Configuration Server discovered at: {0}", senderIPEndPoint != null ? senderIPEndPoint.Address : listeningIPEndPoint.Address);
                _Logger.Info(methodFunction);

                methodFunction = string.Format("Data received: {0}", _dataReceived);
                _Logger.Info(methodFunction);

                foreach (var uri in _Uris)
                {
                    methodFunction = string.Format("URI: {0}", uri);
                    _Logger.Info(methodFunction);
                }

                listeningSocket.Close();
            }
            catch (Exception exc)
            {
                methodFunction = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);
                _Logger.Error(methodFunction);
                throw;
            }
        }

        /// <summary>
        /// Builds the endpoint from the first net.tcp URI of the broadcast plus _addressSuffix,
        /// then stores the server's file list. A null or empty list is turned into an exception, so
        /// later steps do not run on nothing.
        /// </summary>
        public void RequestRemoteConfigFiles()
        {
            string methodFunction = string.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodFunction);

            try
            {
                string addressPrefix = GetAddressPrefix();
                string addressFull = addressPrefix + _addressSuffix;
                NetTcpBinding binding = new NetTcpBinding();
                // Config files over the 16 KB default array quota must fit in one reply.
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                // The channel is kept open in _svcClient because ReplaceLocalConfigFiles calls it
                // again for each file.
                _svcClient = new ChannelFactory<ILANConfigService>(binding, addressFull).CreateChannel();
                _list = _svcClient.GetConfigFileInfoList();

                if (_list == null || _list.Count.Equals(0))
                {
                    throw new System.Exception("The list of Config File information is null or empty.");
                }
               
            }
            catch (Exception exc)
            {
                methodFunction = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);
                _Logger.Error(methodFunction);
                throw;
            }
        }

        //Make backup copies of the local configuration file(s).
        public void BackupLocalConfigFiles()
        {
            string methodFunction = string.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodFunction);

            try
            {
                // Each listed file is looked up by its bare name in the all-users config folder;
                // files missing locally are skipped.
                if (_list != null && _list.Count > 0)
                {
                    foreach (var fileInfo in _list)
                    {
                        string localFilename = Path.Combine(ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers), Path.GetFileName(fileInfo.Filename));
                        if (File.Exists(localFilename))
                        {
                            // Overwrites any earlier .bak, so only the state before the latest run
                            // is kept.
                            File.Copy(localFilename, localFilename + ".bak", true);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                methodFunction = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);
                _Logger.Error(methodFunction);
                throw;
            }
        }

        /// <summary>
        /// Running BackupLocalConfigFiles first keeps the old versions as .bak files.
        /// </summary>
        public void ReplaceLocalConfigFiles()
        {
            string methodFunction = string.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(methodFunction);

            try
            {
                if (_list != null && _list.Count > 0)
                {
                    foreach (var fileInfo in _list)
                    {
                        // A failure on one file ends the loop and is rethrown; earlier files are
                        // already replaced and later ones untouched.
                        byte[] data = _svcClient.GetConfigFileBytes(fileInfo.Filename);

                        // A null or empty reply leaves the local file as it was.
                        if (data != null && data.Length > 0)
                        {
                            // Any folder part of the name the server sends is dropped, so the file stays in this folder.
                            string localFilename = Path.Combine(ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers), Path.GetFileName(fileInfo.Filename));
                            //Delete local config file in order to replace it with the remote version.
                            File.Delete(localFilename);

                            //Create the local config file.
                            FileStream fs = new FileStream(localFilename, FileMode.OpenOrCreate, FileAccess.Write);

                            //Populate the newly created local config file with the bytes retrieve from remote location.
                            fs.Write(data, 0, data.Length);
                            // The old file was deleted just before, so OpenOrCreate starts a new
                            // file and no bytes of a longer old version remain.
                            fs.Close();
                        }
                    }
                }


            }
            catch (Exception exc)
            {
                methodFunction = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);
                _Logger.Error(methodFunction);
                throw;
            }
        }

        /// <summary>
        /// Returns the whole first entry starting with net.tcp:, ignoring other schemes, or an
        /// empty string if none matches.
        /// </summary>
        private string GetAddressPrefix()
        {
            foreach (var uri in _Uris)
            {
                if (uri.StartsWith("net.tcp:"))
                {
                    return uri;
                }
            }

            return string.Empty;
        }
    }
}
