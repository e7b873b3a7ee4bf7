namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    using System.Reflection;
    using log4net;

    /// <summary>
    /// A local drive letter ("X:") mapped, or to be mapped, to a network share (\\PC\share)
    /// as a network user account.
    /// </summary>
    public class MappedDrive : BindableBase
    {
        #region Fields

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(MappedDrive).Name);
        private bool _driveIsMapped;
        private string _localDriveLetter = string.Empty;
        private string _sharename = string.Empty;
        private readonly UserAccount _networkUserAccount = new UserAccount();

        #endregion

        #region Properties

        public bool DriveIsMapped
        {
            get { return _driveIsMapped; }
            set
            {
                _driveIsMapped = value;
                RaisePropertyChanged("DriveIsMapped");
            }
        }

        public string LocalDriveLetter
        {
            get { return _localDriveLetter; }
            set
            {
                _localDriveLetter = value;
                RaisePropertyChanged("LocalDriveLetter");
            }
        }

        /// <summary>
        /// The UNC path of the share.
        /// </summary>
        public string Sharename
        {
            get { return _sharename; }
            set
            {
                _sharename = value;
                RaisePropertyChanged("Sharename");
            }
        }

        public UserAccount NetworkUserAccount
        {
            get { return _networkUserAccount; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Connects the drive letter to the share as the network user; throws when Windows refuses.
        /// </summary>
        public void MapNetworkDrive()
        {
            _Logger.Info("Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.");

            SystemHelper.RunNetCommand("use", LocalDriveLetter, Sharename, NetworkUserAccount.Password,
                "/user:" + NetworkUserAccount.FQUsername, "/persistent:yes");
            DriveIsMapped = true;
        }

        /// <summary>
        /// Removes the mapping of the drive letter.
        /// </summary>
        public void DisconnectDrive()
        {
            _Logger.Info("Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.");

            SystemHelper.RunNetCommand("use", LocalDriveLetter, "/delete", "/y");
            DriveIsMapped = false;
        }

        #endregion
    }
}
