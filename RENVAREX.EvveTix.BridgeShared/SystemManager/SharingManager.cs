using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.LANConfigs;

namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    #region SharingManager
    public class SharingManager
    {
        #region Fields
        private SystemDetails _systemDetails = new SystemDetails();
        private SharedDirectory _sharedDirectory = new SharedDirectory();
        private SharedDirectoryCollection _sharedDirColl = new SharedDirectoryCollection();
        private BroadcastSettings _broadSettings = new BroadcastSettings();
        private static readonly ILog _Logger =
                LogManager.GetLogger(typeof(SharingManager).Name);
        #endregion
        #region Properties
        public SystemDetails SystemDetails
        {
            get{ return _systemDetails; }
        }

        public SharedDirectory SharedDirectory
        {
            get { return _sharedDirectory; }
        }
        public SharedDirectoryCollection SharedDirectories
        {
            get { return _sharedDirColl; }
        }

        public List<string> AvailableDriveLetters
        {
            get{
                return SystemHelper.ListAvailableDriveLetters();
                }
        }

        /// <summary>
        /// Gets the broadcast settings.
        /// </summary>
        public BroadcastSettings BroadcastSettings
        {
            get { return _broadSettings; }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="SharingManager"/> class.
        /// </summary>
        public SharingManager()
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            PopulateExistingShares();
        }

        /// <summary>
        /// Checks if the specified directory has already been shared.
        /// This method will also allow for supplying a shareName
        // along with the directory
        /// to ensure that sharename for the already shared directory 
        /// matches the share name.
        /// </summary>
        /// <param name="directory">The already existing share's directory.</param>
        /// <param name="shareName">What the existing share's name should be.</param>
        /// <returns>bool If true it has. If false it doesn't exist or the 
        /// the share name doesn't match with the directory.</returns>
        public bool IsDirectoryShared(string directory, string shareName)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            bool directoryIsShared = false;
            if (string.IsNullOrEmpty(directory) && string.IsNullOrEmpty(shareName))
            {
                throw new ArgumentNullException("The directory and " +
                    "shareName parameters must be passed in.");
            }

            // Using a Select statement from WMI for listing shares
            ObjectQuery oquery = new ObjectQuery("select * from win32_share");
            ManagementObjectSearcher mosearcher = new ManagementObjectSearcher(oquery);
            foreach (ManagementObject mo in mosearcher.Get())
            {
                if (mo["Type"].ToString() == "0")
                {
                    if (mo["Path"].ToString().Equals(directory, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrWhiteSpace(shareName))
                        {
                            if (mo["Name"].ToString().Equals(shareName, StringComparison.OrdinalIgnoreCase))
                            {
                                directoryIsShared = true;
                                return directoryIsShared;
                            }
                        }
                        else
                        {
                            directoryIsShared = true;
                            return directoryIsShared;
                        }
                    }
                }
            }

            return directoryIsShared;
        }

        /// <summary>
        /// Populate all existing network shares found on the system.
        /// </summary>
        public void PopulateExistingShares()
        {
            // Logs a message with the method name that was called.
            string msg = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name +
                " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);
            ObjectQuery oquery = new ObjectQuery("select * from win32_share");
            ManagementObjectSearcher mosearcher = new ManagementObjectSearcher(oquery);
            SharedDirectories.Clear();
            foreach (ManagementObject mo in mosearcher.Get())
            {
                if (mo["Type"].ToString() == "0")
                {
                    SharedDirectory sd = new SharedDirectory();

                    sd.FullPath = mo["Path"].ToString();
                    sd.ShareName = mo["Name"].ToString();
                    sd.ShareDescription = string.Format("{0}", mo["Description"]);
                    sd.UNCPath = string.Format(@"\\{0}\{1}",
                        Environment.MachineName, mo["Name"]);

                    SharedDirectories.Add(sd);
                }
            }
        }
        /// <summary>
        /// Creates the shared directory.
        /// </summary>
        /// <param name="sharedDirectory">The shared directory.</param>
        public void CreateSharedDirectory(SharedDirectory sharedDirectory)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, 
                MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            if (!IsValidForCreate(sharedDirectory))
            {
                msg = "The Sharing Manager's SharedDirectory object is not valid for creating a new share.";
                _Logger.Error(msg);
                throw new ArgumentException(msg);
            }

            if (!IsDirectoryShared(sharedDirectory.FullPath, sharedDirectory.ShareName))
            {
                if (!Directory.Exists(sharedDirectory.FullPath))
                {
                    Directory.CreateDirectory(sharedDirectory.FullPath);
                }
                else
                {
                    DirectoryInfo di = new DirectoryInfo(sharedDirectory.FullPath);
                }

                CreateNetworkSharedDirectory(sharedDirectory.FullPath,
                    sharedDirectory.ShareName, sharedDirectory.ShareDescription);

                GrantFullControlToDirectory(sharedDirectory.FullPath,
                    sharedDirectory.LocalUserAccount.Username);

                GrantFullControlToShare(sharedDirectory.ShareName,
                    sharedDirectory.ShareDescription, sharedDirectory.LocalUserAccount.Username);

                sharedDirectory.ShareWasCreated = true;

            }
            sharedDirectory.UNCPath =
                string.Format(@"\\{0}\{1}", Environment.MachineName, sharedDirectory.ShareName);
        }

        /// <summary>
        /// Determines whether [is valid for create] [the specified shared directory].
        /// </summary>
        /// <param name="sharedDirectory">The shared directory.</param>
        /// <returns>
        ///   <c>true</c> if [is valid for create] [the specified shared directory]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidForCreate(SharedDirectory sharedDirectory)
        {
            bool isValidForCreate = false;
            if(sharedDirectory != null && 
                !string.IsNullOrEmpty(sharedDirectory.FullPath) &&
                !string.IsNullOrEmpty(sharedDirectory.ShareName) &&
                sharedDirectory.LocalUserAccount != null &&
                !string.IsNullOrEmpty(sharedDirectory.LocalUserAccount.Username))
            {
                isValidForCreate = true;
            }

            return isValidForCreate;
        }
        /// <summary>
        /// Creates a folder and
        /// shares the folder for
        /// the currently logged on
        /// user/owner
        /// </summary>
        /// <param name="dirToCreate">Directory to create e.g. c:\yourfoldername</param>
        /// <param name="shareName">The name you wish the share the folder on.</param>
        /// <param name="shareDescription"></param>
        /// <returns>UNC to share</returns>
        public string CreateSharedDirectory(string dirToCreate,
            string shareName, string shareDescription)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            if (string.IsNullOrEmpty(dirToCreate)  && string.IsNullOrEmpty(shareName)
                && string.IsNullOrEmpty(shareDescription))
            {
                throw new ArgumentException("The dirToCreate, shareName and shareDescription are all required parameters.");
            }

            if (!IsDirectoryShared(dirToCreate, shareName))
            {

                if (!Directory.Exists(dirToCreate))
                {
                    Directory.CreateDirectory(dirToCreate);
                }
                else
                {
                    DirectoryInfo di = new DirectoryInfo(dirToCreate);
                }
                 
                // Users may change the files, but not who else may.
                GrantFullControlToDirectory(dirToCreate, "Users", FileSystemRights.Modify);
                CreateNetworkSharedDirectory(dirToCreate, shareName, shareDescription);
                GrantFullControlToShare(shareName, shareDescription, "Users", 0x001301BF);

            }
            return string.Format(@"\\{0}\{1}", Environment.MachineName, shareName);
        }

        /// <summary>
        /// Attempts to delete a shared directory
        /// </summary>
        /// <param name="sharedDirectory">The shared directory.</param>
        /// <returns></returns>
        /// <exception cref="ApplicationException"></exception>
        public void DeletedSharedDirectory(SharedDirectory sharedDirectory)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            try
            {
                msg = string.Format("Attempting to delete the network share with name {0}", sharedDirectory.ShareName);
                DeleteNetworkShare(sharedDirectory.ShareName);

                msg = string.Format("Attempting to delete the directory: {0}", sharedDirectory.FullPath);
                _Logger.Info(msg);

                Directory.Delete(sharedDirectory.FullPath, true);
                PopulateExistingShares();
            }
            catch (IOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Sets the permissions for a directory for 
        /// the specified user account.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="identity">The identity.</param>
        /// <param name="rights">The rights granted, full control unless given.</param>
        private void GrantFullControlToDirectory(string directory, string identity, FileSystemRights rights = FileSystemRights.FullControl)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            if (Directory.Exists(directory))
            {
                DirectorySecurity directrySecurity = Directory.GetAccessControl(directory);
                directrySecurity.AddAccessRule(new FileSystemAccessRule(
                    identity,
                    rights,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow)
                    );
                Directory.SetAccessControl(directory, directrySecurity);
                msg = string.Format("{2} was granted " +
                    "to username: {0} for directory: {1}", identity, directory, rights);
                _Logger.Info(msg);
            }
        }

        /// <summary>
        /// Sets the permissions for a share for 
        /// the specified user account, with full control unless
        /// another access mask is given.
        /// </summary>
        private void GrantFullControlToShare(string shareName, string shareDescription, string identity, int accessMask = 0x001F01FF)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            // Create a NTAccount object that will take a name
            NTAccount ntAccount = new NTAccount(identity);
            if (ntAccount == null)
            {
                msg = string.Format("User Account error: Unable to find a user for {0}", identity);
                _Logger.Error(msg);
                throw new Exception(msg);
            }

            // Creates a SecurityIdentifier object from the NTAccount object
            SecurityIdentifier sid = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));
            byte[] sidArray = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidArray, 0);

            // Create using Windows Management (WMI) library Trustee object
            // with sid identity
            ManagementObject trustee =
                new ManagementClass(new ManagementPath("Win32_Trustee"), null);
            trustee["Name"] = identity;
            trustee["SID"] = sidArray;

            // Create using Windows Management (WMI) library Ace object
            ManagementObject ace =
                new ManagementClass(new ManagementPath("Win32_Ace"), null);
            ace["AccessMask"] = accessMask; // 0x001F01FF Full Control, 0x001301BF Change
            ace["AceFlags"] = AceFlags.ObjectInherit | AceFlags.ContainerInherit;
            ace["AceType"] = AceType.AccessAllowed;
            ace["Trustee"] = trustee;

            // Create using Windows Management (WMI) library Security Descriptior object
            ManagementObject securityDescriptor =
                new ManagementClass(new ManagementPath("Win32_SecurityDescriptor"), null);
            securityDescriptor["ControlFlags"] = 4; //SE_DACL_PRESENT 
            securityDescriptor["DACL"] = new object[] { ace };

            // Grab an existin network share object
            // so we can update the security setting for the share
            ManagementObject networkShare =
                new ManagementObject(
                    new ManagementPath(
                        string.Format("Win32_Share.Name='{0}'",
                            EscapeWqlString(shareName))));

            networkShare.InvokeMethod("SetShareInfo",
                new Object[] { Int32.MaxValue, shareDescription, securityDescriptor });
        }

        /// <summary>
        /// Creates the NetworkShared directory
        /// using Windows Management (WMI) libaries (complicated component 
        /// object model)
        /// </summary>
        /// <param name="directory">The directory to create.</param>
        /// <param name="shareName">Name of the share.</param>
        /// <param name="description">The description.</param>
        private void CreateNetworkSharedDirectory(string directory, string shareName, string description)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);

            try
            {
                // create using Windows Management (WMI) library Win32_share object
                ManagementClass managementClass =
                    new ManagementClass("Win32_Share");

                // get incoming parameters for create method
                ManagementBaseObject inPar = null;
                inPar = managementClass.GetMethodParameters("Create");

                inPar["Description"] = description;
                inPar["Name"] = shareName;
                inPar["Path"] = directory; //local file path on which the folder is to be shared
                inPar["Type"] = 0x0; // 0x0 Disk Drive 0x80000000 Hidden Share

                ManagementBaseObject outPar = null;

                // invoke Create to create and share the folder
                outPar = managementClass.InvokeMethod("Create", inPar, null);

                // check to see if it was successful
                if ((uint)(outPar.Properties["ReturnValue"].Value) != 0)
                {
                    throw new Exception("Folder might be already in share or unable to share the directory");
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the network share.
        /// </summary>
        /// <param name="shareName">Name of the share.</param>
        private void DeleteNetworkShare(string shareName)
        {
            // Logs a message with the method name that was called.
            string msg = string.Format("Class {0} Method {1} called.",
                MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msg);
            // Using a Select statement from WMI for listing shares
            ObjectQuery oquery = new ObjectQuery($"select * from win32_share where name = '{EscapeWqlString(shareName)}'");
            ManagementObjectSearcher mosearcher = new ManagementObjectSearcher(oquery);
            foreach (ManagementObject mo in mosearcher.Get())
            {
                mo.Delete();
            }
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WMI string.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeWqlString(string value)
        {
            if (value == null)
            {
                return value;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        #endregion
    }
    #endregion
}
