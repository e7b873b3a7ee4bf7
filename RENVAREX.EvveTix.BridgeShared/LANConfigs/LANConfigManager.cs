/*
 * Starts and stops the LAN configuration server for an app running in a given mode. StartServer
 * builds a fresh service host from the settings, passes that host's base URIs to a
 * BroadcastConfigServer, starts advertising and then opens the host, and only then marks the
 * manager as started. StopServer stops advertising and then closes the host. The constructor also
 * builds a host, which fails when no local address is found; that host is replaced at the first
 * start.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    public class LANConfigManager
    {
        /// <summary>
        /// The side of the LAN exchange the app plays; the manager stores it, but nothing in this
        /// class branches on it.
        /// </summary>
        public enum AppModes
        {
            None = 0,
            Server = 1,
            Receiver = 2
        }

        #region fields
        private AppModes _currentAppMode;
        private LANConfigSettings _lanConfigSettings;
        private BroadcastConfigServer _broadcastConfigServer;
        private LANConfigServiceHost _serviceHost;
        /// <summary>
        /// Set only after every step of StartServer has succeeded, and cleared only after both
        /// steps of StopServer have finished.
        /// </summary>
        private bool _isStarted = false;

        // Dependencies...
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(LANConfigManager).Name);
        #endregion fields

        #region properties
        public AppModes CurrentAppMode
        {
            get { return _currentAppMode; }
            set { _currentAppMode = value; }
        }

        public LANConfigSettings LANConfigSettings
        {
            get { return _lanConfigSettings; }
            set { _lanConfigSettings = value; }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
        }
        #endregion properties

        #region constructors
        public LANConfigManager(AppModes appMode, LANConfigSettings lanConfigSettings)
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            try
            {
                _currentAppMode = appMode;
                _lanConfigSettings = lanConfigSettings;

                // A failure here, e.g. no network address, is logged and then thrown again, so no
                // manager is created.
                _serviceHost = new LANConfigServiceHost(_lanConfigSettings);
            }
            catch (Exception ex)
            {
                outInfo = string.Format("{0}.{1} exception: {2}-{3}", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name,
                                                                      new StackTrace().GetFrame(0).GetMethod().Name,
                                                                      ex.Source, ex.Message);
                _Logger.Error(outInfo);
                throw ex;
            }
        }
        #endregion constructors

        #region methods
        public void StartServer()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            try
            {
                // A service host that was stopped can't be opened again, so each start has its own.
                _serviceHost = new LANConfigServiceHost(_lanConfigSettings);
                // The broadcast carries the URIs of this new host, so it must be built after the
                // host and before advertising starts.
                _broadcastConfigServer = new BroadcastConfigServer(_lanConfigSettings, _serviceHost.DelimitedUris);
                _broadcastConfigServer.Advertise();
                // If Open throws, _isStarted stays false and the error reaches the caller after
                // being logged.
                _serviceHost.StartService();

                _isStarted = true;
            }
            catch (Exception ex)
            {
                outInfo = string.Format("{0}.{1} exception: {2}-{3}", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name,
                                                                      new StackTrace().GetFrame(0).GetMethod().Name,
                                                                      ex.Source, ex.Message);
                _Logger.Error(outInfo);
                throw ex;
            }
        }

        public void StopServer()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            try
            {
                // StopServer needs an earlier StartServer, because _broadcastConfigServer is
                // assigned only there.
                _broadcastConfigServer.StopAdvertising();
                _serviceHost.StopService();
                _isStarted = false;
            }
            catch (Exception ex)
            {
                outInfo = string.Format("{0}.{1} exception: {2}-{3}", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name,
                                                                      new StackTrace().GetFrame(0).GetMethod().Name,
                                                                      ex.Source, ex.Message);
                _Logger.Error(outInfo);
                throw ex;
            }
        }
        #endregion methods
    }
}
