/*
 * Holds one user's settings for a service: service type, environment, name, selection flag, and a
 * username, password and location id that are stored only as SecureConfiguration-encrypted
 * strings. The plain properties decrypt on read and encrypt on write, and each write runs
 * ValidateSetting, which gathers every failing rule into ValidationStatusType and
 * ValidationMessage. The IDataErrorInfo indexer checks one column at a time for data binding and
 * leaves those two properties as they are. Setting IsSelected to true goes through
 * OnIsSelectedChanged to raise IsSelectedChangedEvent for whoever listens.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared;
using log4net;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    /// <summary>
    /// Provides validation and a new event for UserServiceSetting
    /// </summary>
    public class UserServiceSetting : BindableBase, IDataErrorInfo
    {
        #region Private Member Attributes
        // log4net
        private static ILog _Logger = LogManager.GetLogger(typeof(UserServiceSetting).Name);
        /// <summary>
        /// Begins as INVALID and NOTTESTED, so a new setting fails validation until it has been
        /// tested and filled in.
        /// </summary>
        private ValidationStatusTypes _valStatusType = ValidationStatusTypes.INVALID;
        /// <summary>
        /// Starts empty while the status starts INVALID, so an unvalidated setting shows as invalid
        /// with no message until ValidateSetting fills it in.
        /// </summary>
        private string _validationMsg = string.Empty;
        private TestingStatusTypes _testingStatusType = TestingStatusTypes.NOTTESTED;
        /// <summary>
        /// Nothing sets these two in the constructor, so they keep the enum member whose value is
        /// zero until assigned.
        /// </summary>
        private ServiceTypes _serviceType;
        private EnvironmentTypes _environmentType;
        private string _name = string.Empty;
        /// <summary>
        /// The three plain fields only cache the last decrypted or assigned value; the getters
        /// overwrite them from the Secure fields on every read.
        /// </summary>
        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _locationId = string.Empty;
        private bool _isSelected;
        /// <summary>
        /// Null until assigned; nothing in this class reads it, and ValidateSetting does not check
        /// it.
        /// </summary>
        private ServiceEnvironment _svcEnvironmentMapping = null;
        /// <summary>
        /// These hold whatever SecureConfiguration.Encrypt returned; assigning them directly
        /// changes what the plain getters return, with no validation and no change notification.
        /// </summary>
        private string _secureUsername = string.Empty;
        private string _securePassword = string.Empty;
        private string _secureLocationId = string.Empty;
        #endregion

        #region Events
        /// <summary>
        /// Raised only through OnIsSelectedChanged, which the IsSelected setter calls when the new
        /// value is true.
        /// </summary>
        public event IsSelectedChanged IsSelectedChangedEvent;
        #endregion
        #region Public Member Attributes
        /// <summary>
        /// Written by ValidateSetting; the setter notifies bindings on every assignment, even when
        /// the value has not changed.
        /// </summary>
        public ValidationStatusTypes ValidationStatusType
        {
            get
            {
                return _valStatusType;
            }
            set
            {
                this._valStatusType = value;
                RaisePropertyChanged("ValidationStatusType");
            }
        }
        public string ValidationMessage
        {
            get
            {
                return _validationMsg;
            }
            set
            {
                this._validationMsg = value;
                RaisePropertyChanged("ValidationMessage");
            }
        }
        /// <summary>
        /// Assigning this does not run ValidateSetting, so after a test the status stays stale
        /// until a credential property is set or ValidateSetting is called.
        /// </summary>
        public TestingStatusTypes TestingStatusType
        {
            get
            {
                return _testingStatusType;
            }
            set
            {
                this._testingStatusType = value;
                RaisePropertyChanged("TestingStatusType");
            }
        }
        /// <summary>
        /// ValidateSetting never looks at ServiceType or EnvironmentType; only the IDataErrorInfo
        /// indexer reports an UNKNOWN value for them.
        /// </summary>
        public ServiceTypes ServiceType
        {
            get
            {
                return this._serviceType;
            }
            set
            {
                this._serviceType = value;
                RaisePropertyChanged("ServiceType");
            }
        }
        public EnvironmentTypes EnvironmentType
        {
            get
            {
                return this._environmentType;
            }
            set
            {
                this._environmentType = value;
                RaisePropertyChanged("EnvironmentType");
            }
        }
        /// <summary>
        /// No equality check is made, so assigning true to an already selected setting fires
        /// IsSelectedChangedEvent again.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                RaisePropertyChanged("IsSelected");
                // Only a change to true raises the event; deselecting notifies bindings but not
                // the IsSelectedChanged subscribers.
                if (IsSelected) // Notify environment (view model) that the setting IsSelected changed.
                {
                    OnIsSelectedChanged();
                }
            }
        }
        public ServiceEnvironment ServiceEnvironmentMapping
        {
            get
            {
                return this._svcEnvironmentMapping;
            }
            set
            {
                this._svcEnvironmentMapping = value;
                RaisePropertyChanged("ServiceEnvironmentMapping");
            }
        }
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// The Required attributes are read by nothing in this class; the emptiness checks that
        /// take effect here are the ones in ValidateSetting and the indexer.
        /// </summary>
        [Required]
        public string Username
        {
            get
            {
                // Every read decrypts the stored secure value, so the plain field is only a cache
                // that is overwritten on each get.
                _username = SecureConfiguration.Decrypt(this.SecureUsername);
                return _username;
            }
            set
            {
                _username = value;
                // The encrypted copy is the source of truth; the Secure* properties are what
                // persistence holds, and they raise no change notification.
                SecureUsername = SecureConfiguration.Encrypt(value);
                // Validation runs before the property change is raised, so bound views see the
                // updated status together with the new value.
                ValidateSetting();
                RaisePropertyChanged("Username");
            }
        }
        [Required]
        public string Password
        {
            get
            {
                _password = SecureConfiguration.Decrypt(this.SecurePassword);
                return _password;
            }
            set
            {
                _password = value;
                SecurePassword = SecureConfiguration.Encrypt(value);
                ValidateSetting();
                RaisePropertyChanged("Password");
            }
        }
        [Required]
        public string LocationId
        {
            get
            {
                _locationId = SecureConfiguration.Decrypt(this.SecureLocationId);
                return _locationId;
            }
            set
            {
                _locationId = value;
                SecureLocationId = SecureConfiguration.Encrypt(value);
                ValidateSetting();
                RaisePropertyChanged("LocationId");
            }
        }
        /// <summary>
        /// Unlike the plain properties, none of the three Secure properties runs validation or
        /// raises PropertyChanged.
        /// </summary>
        public string SecureUsername
        {
            get
            {
                return _secureUsername;
            }
            set
            {
                _secureUsername = value;
            }
        }
        public string SecurePassword
        {
            get
            {
                return _securePassword;
            }
            set
            {
                _securePassword = value;
            }
        }
        public string SecureLocationId
        {
            get
            {
                return _secureLocationId;
            }
            set
            {
                _secureLocationId = value;
            }
        }
        #endregion
        #region IDataErrorInfo members


        /// <summary>
        /// Always empty, so a binding that asks about the whole object sees no error; the combined
        /// text lives in ValidationMessage.
        /// </summary>
        string IDataErrorInfo.Error
        {
            // Indicates a validation error for an entire object.
            get { return string.Empty; }
        }

        // Implements the IDataErrorInfo interface by exposing a Item property that validates specific columns.
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                string errors = string.Empty;
                // Each column lookup keeps its status and message to itself: these locals hide the
                // setting's fields, whose status and message stay those of ValidateSetting.
                ValidationStatusTypes _valStatusType;
                string _validationMsg = string.Empty;

                // The column name must be one of the six property names below; any other, such as
                // Name, reaches the default case and throws.
                switch (columnName)
                {
                    case "ServiceType":
                        if (this.ServiceType == ServiceTypes.UNKNOWN)
                        {
                            _valStatusType = ValidationStatusTypes.INVALID;
                            errors = "The ServiceType must be set to BRIDGE or DEVICE. ";
                            _validationMsg += errors;
                            return errors;
                        }
                        else
                        {
                            _valStatusType = ValidationStatusTypes.VALID;
                        }
                        break;
                    case "EnvironmentType":
                        if (this.EnvironmentType == EnvironmentTypes.UNKNOWN)
                        {
                            _valStatusType = ValidationStatusTypes.INVALID;
                            errors = "The EnvironmentType can not be set to Unknown. ";
                            _validationMsg += errors;
                            return errors;
                        }
                        else
                        {
                            _valStatusType = ValidationStatusTypes.VALID;
                        }
                        break;
                    case "Username":
                        // Each lookup reads the property, so the stored value is decrypted again
                        // for every column check.
                        if (String.IsNullOrEmpty(this.Username))
                        {
                            _valStatusType = ValidationStatusTypes.INVALID;
                            errors = "The Username is required. ";
                            _validationMsg += errors;
                            return errors;
                        }
                        else
                        {
                            _valStatusType = ValidationStatusTypes.VALID;
                        }
                        break;
                    case "Password":
                        if (String.IsNullOrEmpty(this.Password))
                        {
                            _valStatusType = ValidationStatusTypes.INVALID;
                            errors = "The Password is required. ";
                            _validationMsg += errors;
                            return errors;
                        }
                        else
                        {
                            _valStatusType = ValidationStatusTypes.VALID;
                        }
                        break;
                    case "LocationId":
                        if (String.IsNullOrEmpty(this.LocationId))
                        {
                            _valStatusType = ValidationStatusTypes.INVALID;
                            errors = "The Location Id is required. ";
                            _validationMsg += errors;
                            return errors;
                        }
                        else
                        {
                            _valStatusType = ValidationStatusTypes.VALID;
                            // Example: "12" passes; "abc" fails TryParse and returns "must be a
                            // number"; "-5" parses and returns "greater than zero"; "5000000000"
                            // passes here as a long.
                            long num;
                            // Parses as long here, while ValidateSetting parses as int, so values
                            // above Int32.MaxValue pass this check but fail ValidateSetting.
                            if (!long.TryParse(this.LocationId, out num))
                            {
                                _valStatusType = ValidationStatusTypes.INVALID;
                                errors = "The Location Id must be a number. ";
                                _validationMsg += errors;
                                return errors;
                            }
                            else if (num <= 0)
                            {
                                _valStatusType = ValidationStatusTypes.INVALID;
                                errors = "The Location Id must be a number greater than zero. ";
                                _validationMsg += errors;
                                return errors;
                            }
                            else
                            {
                                _valStatusType = ValidationStatusTypes.VALID;
                            }
                        }
                        break;
                    // Example: NOTTESTED returns "This setting should be tested. ", while TESTED
                    // falls through to the empty result.
                    case "TestingStatusType":
                        // Status values other than UNKNOWN, NOTTESTED and TESTED report no
                        // error.
                        if ((this.TestingStatusType == TestingStatusTypes.UNKNOWN) || (this.TestingStatusType == TestingStatusTypes.NOTTESTED))
                        {
                            _valStatusType = ValidationStatusTypes.INVALID;
                            errors = "This setting should be tested. ";
                            _validationMsg += errors;
                            return errors;
                        }
                        else if (this.TestingStatusType == TestingStatusTypes.TESTED)
                        {
                            _valStatusType = ValidationStatusTypes.VALID;
                        }
                        break;

                    default:
                        throw new System.ArgumentException(String.Format("Unknown columnName : {0}",columnName));
                }
                // An empty string tells the binding that the column has no error.
                return string.Empty;
            }
        }

        #endregion
        #region Public Constructor
        /// <summary>
        /// Runs no validation, so a new setting keeps status INVALID with an empty message until a
        /// credential property is set or ValidateSetting is called.
        /// </summary>
        public UserServiceSetting()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gathers every failing rule instead of stopping at the first, and sets status and message
        /// through the properties so bindings are notified.
        /// </summary>
        public void ValidateSetting()
        {
            // A new builder each call, so the message always reflects only the current values and
            // never accumulates across calls.
            StringBuilder errMsg = new StringBuilder();
            errMsg.Clear();
            if (String.IsNullOrEmpty(this.Username))
            {
                errMsg.Append("The Username is required. ");
            }
            if (String.IsNullOrEmpty(this.Password))
            {
                errMsg.Append("The Password is required. ");
            }
            if (String.IsNullOrEmpty(this.LocationId))
            {
                // Example: an empty LocationId adds only this message; "0" passes the parse and
                // adds "must be a positive number".
                errMsg.Append("The LocationId is required and must be a number greater than zero. ");
            }
            else
            {
                int num;
                // TryParse with default styles accepts surrounding white space and a leading sign,
                // so " 7" passes and "-3" reaches the check below.
                if (!int.TryParse(LocationId, out num))
                {
                    errMsg.Append("The LocationId must be a number greater than zero. ");
                }
                else if (num <= 0)
                {
                    // This message has no trailing space, so with LocationId "0" and NOTTESTED the
                    // result reads "The LocationId must be a positive number.This setting should
                    // be tested. ".
                    errMsg.Append("The LocationId must be a positive number.");
                }
            }
            // Example: with every credential empty and NOTTESTED, four messages are appended in
            // this order and the status becomes INVALID.
            if ((this.TestingStatusType == TestingStatusTypes.UNKNOWN) || (this.TestingStatusType == TestingStatusTypes.NOTTESTED))
            {
                errMsg.Append("This setting should be tested. ");
            }

            // The status is decided only by whether any text was gathered, so every rule above
            // must append when it fails.
            if (errMsg.Length > 0)
            {
                this.ValidationStatusType = ValidationStatusTypes.INVALID;
                this.ValidationMessage = errMsg.ToString();
            }
            else
            {
                this.ValidationStatusType = ValidationStatusTypes.VALID;
                this.ValidationMessage = string.Empty;
            }
        }
        /// <summary>
        /// Public, so other code can raise the event directly whatever IsSelected holds; the log
        /// line reports the current value.
        /// </summary>
        public void OnIsSelectedChanged()
        {
            string methodInfo = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            UserServiceSetting._Logger.Info(methodInfo);
            // Copying the delegate to a local means the null check and the call use the same
            // subscriber list, even if a handler is removed in between.
            IsSelectedChanged handler = IsSelectedChangedEvent;
            if (handler != null)
            {
                methodInfo = string.Format("Setting named {0} with IsSelected = {1} firing IsSelectedChanged.", this.Name, this.IsSelected);
                UserServiceSetting._Logger.Info(methodInfo);
                // Passes null event arguments, so handlers must not dereference them.
                handler(this, null);  // Fire the method
            }
        }

        #endregion
    }
}
