/*
 * Holds the LAN configuration values read from the appSettings of one Configuration object,
 * exposed as properties that call RaisePropertyChanged when set. The constructor keeps the
 * Configuration and reads every value at once. Blank numeric settings fall back to 0 and blank
 * text settings to empty, except the broadcast address, which falls back to the limited broadcast
 * address. SaveSettings writes the four port and interval numbers back to the file the
 * Configuration came from and then raises SettingsChanged, so listeners hear of a change only on
 * save, not on each property set.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    public class LANConfigSettings : BindableBase
    {
        /// <summary>
        /// Handlers receive null as the EventArgs, so they must not read from e.
        /// </summary>
        public delegate void SettingsChangedHandler(object sender, EventArgs e);
        public event SettingsChangedHandler SettingsChanged;

        #region fields
        /// <summary>
        /// Kept so SaveSettings can find the file the values came from; ReadConfigSettingsfromFile
        /// throws when it is null.
        /// </summary>
        private Configuration _config;
        private string _ri4iAppName = string.Empty;
        private int _lanConfigBroadcastPort;
        private int _lanConfigBroadcastInterval;
        private int _httpServicePort;
        private int _netTCPServicePort;

        private string _appExtConfigSearch = string.Empty;
        private string _userSettingsSearch = string.Empty;
        private string _lanConfigServiceAddress = string.Empty;
        private string _lanConfigBroadcastAddress = string.Empty;
        // Dependencies....
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(LANConfigSettings).Name);
        #endregion fields

        #region properties
        /// <summary>
        /// Each setter calls RaisePropertyChanged with the property's own name on every set, even
        /// when the value is unchanged, and leaves the file alone; only SaveSettings writes to
        /// disk.
        /// </summary>
        public int LANConfigBroadcastPort
        {
            get { return _lanConfigBroadcastPort; }
            set
            {
                _lanConfigBroadcastPort = value;
                RaisePropertyChanged("LANConfigBroadcastPort");
            }
        }

        public int LANConfigBroadcastInterval
        {
            get { return _lanConfigBroadcastInterval; }
            set
            {
                _lanConfigBroadcastInterval = value;
                RaisePropertyChanged("LANConfigBroadcastInterval");
            }
        }

        public int HTTPServicePort
        {
            get { return _httpServicePort; }
            set
            {
                _httpServicePort = value;
                RaisePropertyChanged("HTTPServicePort");
            }
        }

        public int NETTcpServicePort
        {
            get { return _netTCPServicePort; }
            set
            {
                _netTCPServicePort = value;
                RaisePropertyChanged("NETTcpServicePort");
            }
        }

        /// <summary>
        /// The property name differs from the file key it is read from, RevIntegratorforImagingApp.
        /// </summary>
        public string RevIntegratorforImagingAppName
        {
            get { return _ri4iAppName; }
            set
            {
                _ri4iAppName = value;
                RaisePropertyChanged("RevIntegratorforImagingAppName");
            }
        }

        /// <summary>
        /// A file-name pattern that LANConfigServiceV1 passes to Directory.GetFiles when it lists
        /// configuration files.
        /// </summary>
        public string AppExtConfigSearch
        {
            get { return _appExtConfigSearch; }
            set
            {
                _appExtConfigSearch = value;
                RaisePropertyChanged("AppExtConfigSearch");
            }
        }

        public string UserSettingsSearch
        {
            get { return _userSettingsSearch; }
            set
            {
                _userSettingsSearch = value;
                RaisePropertyChanged("UserSettingsSearch");
            }
        }

        // The address the services are hosted at and advertised; empty means the host's first IPv4 address.
        public string LANConfigServiceAddress
        {
            get { return _lanConfigServiceAddress; }
            set
            {
                _lanConfigServiceAddress = value;
                RaisePropertyChanged("LANConfigServiceAddress");
            }
        }

        // The address the service URIs are broadcast to.
        public string LANConfigBroadcastAddress
        {
            get { return _lanConfigBroadcastAddress; }
            set
            {
                _lanConfigBroadcastAddress = value;
                RaisePropertyChanged("LANConfigBroadcastAddress");
            }
        }
        #endregion properties

        #region constructors
        public LANConfigSettings(Configuration config)
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            try
            {
                _config = config;
                // Values are read straight away, so a missing key or a non-numeric port shows up
                // as an exception from the constructor.
                ReadConfigSettingsfromFile();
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
        public void ReadConfigSettingsfromFile()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            try
            {
                // A null Configuration is reported as a plain Exception, which the catch below
                // logs and throws again like any other failure.
                if (_config != null)
                {
                    // Every key must be present, since Settings[key] is null for a missing key;
                    // only a present but empty value falls back to 0. Convert.ToInt32 throws a
                    // FormatException for text such as 80a and an OverflowException for numbers
                    // outside the int range.
                    LANConfigBroadcastPort = Convert.ToInt32(!string.IsNullOrEmpty(_config.AppSettings.Settings["LANConfigBroadcastPort"].Value) ? _config.AppSettings.Settings["LANConfigBroadcastPort"].Value : "0");
                    LANConfigBroadcastInterval = Convert.ToInt32(!string.IsNullOrEmpty(_config.AppSettings.Settings["LANConfigBroadcastInterval"].Value) ? _config.AppSettings.Settings["LANConfigBroadcastInterval"].Value : "0");
                    HTTPServicePort = Convert.ToInt32(!string.IsNullOrEmpty(_config.AppSettings.Settings["HTTPServicePort"].Value) ? _config.AppSettings.Settings["HTTPServicePort"].Value : "0");
                    NETTcpServicePort = Convert.ToInt32(!string.IsNullOrEmpty(_config.AppSettings.Settings["NETTCPServicePort"].Value) ? _config.AppSettings.Settings["NETTCPServicePort"].Value : "0");

                    // Blank text settings become empty strings; SaveSettings writes none of these
                    // five back.
                    RevIntegratorforImagingAppName = !string.IsNullOrEmpty(_config.AppSettings.Settings["RevIntegratorforImagingApp"].Value) ? _config.AppSettings.Settings["RevIntegratorforImagingApp"].Value : string.Empty;
                    AppExtConfigSearch = !string.IsNullOrEmpty(_config.AppSettings.Settings["AppExtConfigSearch"].Value) ? _config.AppSettings.Settings["AppExtConfigSearch"].Value : string.Empty;
                    UserSettingsSearch = !string.IsNullOrEmpty(_config.AppSettings.Settings["UserSettingsSearch"].Value) ? _config.AppSettings.Settings["UserSettingsSearch"].Value : string.Empty;
                    LANConfigServiceAddress = !string.IsNullOrEmpty(_config.AppSettings.Settings["LANConfigServiceAddress"].Value) ? _config.AppSettings.Settings["LANConfigServiceAddress"].Value : string.Empty;
                    LANConfigBroadcastAddress = !string.IsNullOrEmpty(_config.AppSettings.Settings["LANConfigBroadcastAddress"].Value) ? _config.AppSettings.Settings["LANConfigBroadcastAddress"].Value : "255.255.255.255";

                    _Logger.Info("ReadConfigSettingsfromFile method ended.");
                }
                else
                {
                    throw new Exception("The configuration object has not been set.");
                }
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

        public void SaveSettings()
        {
            try
            {
                // The settings go back to the configuration file they were read from.
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = _config.FilePath }, ConfigurationUserLevel.None);
                // As on reading, each of the four keys must already exist, or Settings[key] is
                // null.
                config.AppSettings.Settings["LANConfigBroadcastPort"].Value = Convert.ToString(LANConfigBroadcastPort);
                config.AppSettings.Settings["LANConfigBroadcastInterval"].Value = Convert.ToString(LANConfigBroadcastInterval);
                config.AppSettings.Settings["HTTPServicePort"].Value = Convert.ToString(HTTPServicePort);
                config.AppSettings.Settings["NETTCPServicePort"].Value = Convert.ToString(NETTcpServicePort);
                config.Save();

                // Raised only after Save returns, so a failed save raises no event.
                RaiseSettingsChanged();
            }
            catch (Exception ex)
            {
                string outInfo = string.Format("{0}.{1} exception: {2}-{3}", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name,
                                                                      new StackTrace().GetFrame(0).GetMethod().Name,
                                                                      ex.Source, ex.Message);
                _Logger.Error(outInfo);
                throw ex;
            }
        }

        /// <summary>
        /// Handlers run on the thread that saved. An exception from a handler is logged here and
        /// again in SaveSettings before it reaches the caller, after the file has already been
        /// written.
        /// </summary>
        protected void RaiseSettingsChanged()
        {
            try
            {
                // The null-conditional call skips raising the event when nobody has subscribed.
                SettingsChanged?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                string outInfo = string.Format("{0}.{1} exception: {2}-{3}", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name,
                                                                      new StackTrace().GetFrame(0).GetMethod().Name,
                                                                      ex.Source, ex.Message);
                _Logger.Error(outInfo);
                throw ex;
            }
        }
        #endregion methods
    }
}
