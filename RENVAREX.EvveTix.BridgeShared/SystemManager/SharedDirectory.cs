/*
 * Holds the settings of a network share and validates them for data binding. The folder path,
 * share name, description, UNC path and creation flag each raise a property change with their own
 * name when set. The local user account is a single object the class creates, and callers edit it
 * in place. IDataErrorInfo checks only FullPath and ShareName, and Error joins those two checks.
 */
namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    using System.ComponentModel;
    using System.Text.RegularExpressions;

    /// <summary>
    /// A local folder shared on the network under a share name, with the local user account that
    /// gets full control of it.
    /// </summary>
    public class SharedDirectory : BindableBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// A share name that contains any one of these characters is rejected, because IndexOfAny
        /// tests every character of the array. The error message lists them exactly as written
        /// here.
        /// </summary>
        private const string ForbiddenShareNameCharacters = "\\/[]:|<>+=;,?*\"";
        private string _fullPath = string.Empty;
        private string _shareName = string.Empty;
        private string _shareDescription = string.Empty;
        private string _uncPath = string.Empty;
        private bool _shareWasCreated;
        /// <summary>
        /// The field is readonly and has no setter, so the account object is never replaced;
        /// callers change its members.
        /// </summary>
        private readonly UserAccount _localUserAccount = new UserAccount();

        #endregion

        #region Properties

        public string FullPath
        {
            get { return _fullPath; }
            set
            {
                _fullPath = value;
                RaisePropertyChanged("FullPath");
            }
        }

        public string ShareName
        {
            get { return _shareName; }
            set
            {
                _shareName = value;
                RaisePropertyChanged("ShareName");
            }
        }

        public string ShareDescription
        {
            get { return _shareDescription; }
            set
            {
                _shareDescription = value;
                RaisePropertyChanged("ShareDescription");
            }
        }

        public string UNCPath
        {
            get { return _uncPath; }
            set
            {
                _uncPath = value;
                RaisePropertyChanged("UNCPath");
            }
        }

        public bool ShareWasCreated
        {
            get { return _shareWasCreated; }
            set
            {
                _shareWasCreated = value;
                RaisePropertyChanged("ShareWasCreated");
            }
        }

        public UserAccount LocalUserAccount
        {
            get { return _localUserAccount; }
        }

        #endregion

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // The two messages are joined with no separator, so Error is empty only when both
            // checks pass. For example, an empty path with a valid name gives only "The directory
            // is required."
            get { return ((IDataErrorInfo)this)["FullPath"] + ((IDataErrorInfo)this)["ShareName"]; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "FullPath":
                        // A path that is null, empty or only whitespace fails this check before
                        // the regex sees it.
                        if (string.IsNullOrWhiteSpace(FullPath))
                        {
                            return "The directory is required.";
                        }
                        // Only the start of the path is checked: a drive letter, a colon and a
                        // backslash. "C:\Data" passes, while "C:Data", "\\PC\share" and "Data"
                        // fail. Nothing after the backslash is examined.
                        if (!Regex.IsMatch(FullPath, @"^[A-Za-z]:\\"))
                        {
                            return "The directory must be a full path on this computer.";
                        }
                        break;
                    case "ShareName":
                        if (string.IsNullOrWhiteSpace(ShareName))
                        {
                            return "The ShareName is required.";
                        }
                        // Length counts the untrimmed name, so 80 characters pass and 81 fail.
                        // Both faults share one message.
                        if (ShareName.Length > 80 || ShareName.IndexOfAny(ForbiddenShareNameCharacters.ToCharArray()) >= 0)
                        {
                            return "The ShareName must be at most 80 characters, none of " + ForbiddenShareNameCharacters;
                        }
                        break;
                }
                // An empty string means no error. Any other property name gives it, as does a
                // value that passes.
                return string.Empty;
            }
        }

        #endregion
    }
}
