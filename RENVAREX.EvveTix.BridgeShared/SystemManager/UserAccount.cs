/*
 * Holds a Windows user name and password and validates the name through IDataErrorInfo.
 * CreateLocalUser checks the name, looks up the local account over WMI, creates it or resets its
 * password with "net user", then sets its password not to expire. FQUsername gives the name
 * qualified by the machine name for callers that need a full account name.
 */
namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Management;
    using System.Reflection;
    using log4net;

    /// <summary>
    /// A Windows account: the local user that Network Sharing creates for a share, and the
    /// account that Drive Mapping maps the share as. FQUsername is MACHINE\user.
    /// </summary>
    public class UserAccount : BindableBase, IDataErrorInfo
    {
        #region Fields

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(UserAccount).Name);
        /// <summary>
        /// These characters cannot appear in Username.
        /// </summary>
        private const string ForbiddenUsernameCharacters = "\"/\\[]:;|=,+*?<>@";
        private string _username = string.Empty;
        private string _password = string.Empty;

        #endregion

        #region Properties

        public string Username
        {
            get { return _username; }
            set
            {
                // Changing Username also notifies FQUsername, because FQUsername is computed from
                // it.
                _username = value;
                RaisePropertyChanged("Username");
                RaisePropertyChanged("FQUsername");
            }
        }

        public string Password
        {
            get { return _password; }
            // Setting Password raises no PropertyChanged.
            set { _password = value; }
        }

        /// <summary>
        /// The user name qualified by this machine's name, unless it is qualified already.
        /// </summary>
        public string FQUsername
        {
            get
            {
                // "scanuser" on machine PC1 becomes "PC1\scanuser", while "DOMAIN\scanuser" or an
                // empty name is returned unchanged.
                if (string.IsNullOrEmpty(Username) || Username.Contains("\\"))
                {
                    return Username;
                }
                return Environment.MachineName + "\\" + Username;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the local Windows user, or sets the password of an existing one, with a
        /// password that never expires. Needs administrator rights; throws when Windows refuses.
        /// </summary>
        public void CreateLocalUser()
        {
            _Logger.Info("Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.");

            // The name is checked before any command runs, so an invalid name throws
            // ArgumentException and changes nothing.
            string error = ((IDataErrorInfo)this)["Username"];
            if (!string.IsNullOrEmpty(error))
            {
                throw new ArgumentException(error);
            }
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2",
                string.Format("SELECT * FROM Win32_UserAccount WHERE LocalAccount = True AND Name = '{0}'", Username.Replace("'", "\\'"))))
            {
                if (searcher.Get().Count == 0)
                {
                    // No local account matched, so the user is added and barred from changing its
                    // password.
                    SystemHelper.RunNetCommand("user", Username, Password, "/add", "/passwordchg:no");
                }
                else
                {
                    // The account exists, so only its password is reset.
                    SystemHelper.RunNetCommand("user", Username, Password);
                }
                // Get runs the query again, so a user added a moment ago is found here too.
                foreach (ManagementObject account in searcher.Get())
                {
                    account["PasswordExpires"] = false;
                    // Put writes the PasswordExpires change back to the account.
                    account.Put();
                }
            }
        }

        #endregion

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // Only Username is checked, so Error matches the Username error.
            get { return ((IDataErrorInfo)this)["Username"]; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                if (propertyName == "Username")
                {
                    if (string.IsNullOrWhiteSpace(Username))
                    {
                        return "The Username is required.";
                    }
                    // A 21-character name fails, and so does any name containing '@'.
                    if (Username.Length > 20 || Username.Any(c => ForbiddenUsernameCharacters.IndexOf(c) >= 0))
                    {
                        return "The Username must be at most 20 characters, none of " + ForbiddenUsernameCharacters;
                    }
                }
                // Properties other than Username always report no error.
                return string.Empty;
            }
        }

        #endregion
    }
}
