using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Collections.ObjectModel;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.LANConfigs;

namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    #region MappingManager
    public class MappingManager
    {
        #region Fields
        private SystemDetails _systemDetails = new SystemDetails();
        private MappedDrive _mappedDrive = new MappedDrive();
        private ObservableCollection<MappedDrive> _mappedDrives = new ObservableCollection<MappedDrive>();
        private BroadcastSettings _broadSettings = new BroadcastSettings();
        private BroadcastReceiver _broadcastReceiver;
        private static readonly ILog _Logger =
                LogManager.GetLogger(typeof(MappingManager).Name);
        #endregion
        #region Properties

        public SystemDetails SystemDetails
        {
            get { return _systemDetails; }
        }

        public MappedDrive MappedDrive
        {
            get { return _mappedDrive; }
        }

        public ObservableCollection<MappedDrive> MappedDrives
        {
            get { return _mappedDrives; }
        }

        public List<string> AvailableDriveLetters
        {
            get
            {
                return SystemHelper.ListAvailableDriveLetters();
            }
        }
        /// <summary>
        /// Gets the broadcast settings.
        /// </summary>
        /// <value>
        /// The broadcast settings.
        /// </value>
        public BroadcastSettings BroadcastSettings
        {
            get { return _broadSettings; }
        }

        /// <summary>
        /// Gets the broadcast receiver.
        /// </summary>
        /// <value>
        /// The broadcast receiver.
        /// </value>
        public BroadcastReceiver BroadcastReceiver
        {
            get { return _broadcastReceiver; }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="MappingManager"/> class.
        /// </summary>
        public MappingManager()
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            PopulateExistingMappedDrives();
        }

        /// <summary>
        /// Creates the broadcast receiver.
        /// </summary>
        public void CreateBroadcastReceiver()
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            if (broadcastSettingsArePrepared())
            {
                _broadcastReceiver = new BroadcastReceiver(_broadSettings);
            }
        }

        /// <summary>
        /// Broadcasts the settings are prepared.
        /// </summary>
        /// <returns></returns>
        private bool broadcastSettingsArePrepared()
        {
            if (_broadSettings != null && _broadSettings.BroadcastPort > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Populates Mapped Drives collection with
        /// network drives from the local machine.
        /// </summary>
        public void PopulateExistingMappedDrives()
        {
            // Logs a message with the method name that was called.
            string msg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name +
                " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            try
            {
                // Remove any existing items
                _mappedDrives.Clear();
                ManagementObjectSearcher mos = SystemHelper.SearchForNetworkDrives();
                if (mos != null)
                {
                    // Parse the mapped drives
                    using (mos)
                    using (ManagementObjectCollection results = mos.Get())
                    foreach (ManagementObject mo in results)
                    {
                        MappedDrive md = new MappedDrive();
                        md.DriveIsMapped = true;
                        md.LocalDriveLetter = string.Format("{0}", mo["DeviceID"]);
                        md.Sharename = string.Format("{0}", mo["ProviderName"]);
                        _mappedDrives.Add(md);
                    }
                }
                else
                {
                    // the network drives could not be queried
                    msg = "Warning: The application was unable to query the list of network drive letters from Windows.";
                    _Logger.Warn(msg);
                }
            }
            catch(Exception ex)
            {
                _Logger.Error(ex);
            }
        }

        /// <summary>
        /// This method take a sharename to match against the contents of
        /// the MappedDrives collection to determine if the drive root
        /// exists.
        /// </summary>
        /// <param name="sharename">a UNC formatted path</param>
        /// <returns></returns>
        public bool AnotherDriveIsAlreadyMapped(string sharename)
        {
            // Logs a message with the method name that was called.
            string msg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name +
                " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);
            bool driveRootExists = false;
            DirectoryInfo diRoot = null;
            if (Directory.Exists(sharename))
            {
                DirectoryInfo di = new DirectoryInfo(sharename);
                diRoot = di.Root;
            }
            else
            {
                msg = "The sharename of " + sharename + " could not be found.";
                _Logger.Warn(msg);
                return false;
            }

            var existingKeys = RetrieveMappedDrivesByRoot(diRoot);
            if ( existingKeys != null && existingKeys.Count > 0)
            {
                driveRootExists = true;
            }
            return driveRootExists;
        }

        /// <summary>
        /// This method will search to retrieve mapped
        /// drives that match the directory root of the
        /// directory that is passed in.
        /// </summary>
        /// <param name="rootDirInfo">A DirectoryInfo object</param>
        /// <returns>List of existing mapped drives</returns>
        public List<MappedDrive> RetrieveMappedDrivesByRoot(DirectoryInfo rootDirInfo)
        {
            // Logs a message with the method name that was called.
            string msg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name +
                " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            List<MappedDrive> mappedDrives = null;
            if(rootDirInfo != null && rootDirInfo.Exists)
            {
                if(_mappedDrives!=null && _mappedDrives.Count > 0)
                { 
                    mappedDrives = _mappedDrives.Where(p => (p.Sharename + "\\").StartsWith(rootDirInfo.Root.FullName.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase)).ToList();
                }
                else
                {
                    msg = "The MappedDrives collection is null or contains no mapped drives";
                    _Logger.Warn(msg);
                }
            }
            else
            {
                msg = "The rootDirInfo object is null or the directory does not exist.";
                _Logger.Warn(msg);
            }

            return mappedDrives;
        }
        #endregion
    }
    #endregion
}
