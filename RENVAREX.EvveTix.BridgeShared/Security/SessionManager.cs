/*
 * Tracks the authentication state of one user session: its status, its principal, the time of the
 * last activity and an idle timer. Authenticate branches on the resource type. Unknown always
 * fails. Anonymous builds a guest principal locally. Secured checks the incoming username and
 * locationid claims and the password, then calls the device service. For a session with a positive
 * userId, it builds a principal from the returned data and starts a SessionTimer with the
 * session's idle timeout. A successful authentication raises StatusChanged with AUTHENTICATED.
 * ActivityOccured resets the idle count. When the timer fires, AbandonSession clears the state and
 * raises StatusChanged with TIMEDOUT and then SessionTimedOut. Every exception inside Authenticate
 * leaves it as a SecurityException carrying a generic message.
 */
namespace RENVAREX.EvveTix.BridgeShared.Security
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security;
    using System.Security.Claims;
    using System.Security.Principal;

    using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
    using ConfigSettings;
    using Security;

    public class SessionManager
    {
        #region Members

        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(SessionManager).Name);
        private AuthenticationStatuses _currentAuthStatus;
        SharedConfigSettings _sharedConfigSettings;
        /// <summary>
        /// A new client is created, with the credentials of the selected device service, on every
        /// Secured authentication.
        /// </summary>
        deviceClient _deviceClient;
        /// <summary>
        /// Holds the last reason a Secured or Unknown request failed validation. AbandonSession
        /// does not clear it.
        /// </summary>
        private string _validationErrMsg = String.Empty;
        IPrincipal _currentPrincipal;
        /// <summary>
        /// Set to local time by each branch of Authenticate that completes, by AbandonSession and
        /// by ActivityOccured.
        /// </summary>
        DateTime _activityDateTime;
        /// <summary>
        /// Created only for Secured sessions. Other paths only detach this class's handler and
        /// leave an older timer ticking on its own.
        /// </summary>
        SessionTimer _timer;

        #endregion

        #region Events

        public event StatusChangedHandler StatusChanged;
        public event SessionTimedOutHandler SessionTimedOut;

        #endregion

        #region Properties

        /// <summary>
        /// A string representing the current validation error messages.
        /// </summary>
        public string ValidationErrorMessage
        {
            get
            {
                return _validationErrMsg;
            }
        }

        /// <summary>
        /// The setter changes the status without raising events or touching the timer.
        /// SessionIsValid reads this value.
        /// </summary>
        public AuthenticationStatuses CurrentAuthenticationStatus
        {
            get
            {
                return _currentAuthStatus;
            }
            set
            {
                _currentAuthStatus = value;
            }
        }

        public IPrincipal CurrentPrincipal
        {
            get
            {
                return _currentPrincipal;
            }
        }

        public DateTime ActivityDateTime
        {
            get
            {
                return _activityDateTime;
            }
            set
            {
                _activityDateTime = value;
            }
        }

        #endregion

        #region Constructors

        public SessionManager(SharedConfigSettings sharedConfigSettings)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            _sharedConfigSettings = sharedConfigSettings;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks the status alone; the principal, the activity time and the timer are not
        /// consulted.
        /// </summary>
        public bool SessionIsValid()
        {
            string logMessage = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            bool isValid = false;

            if (this.CurrentAuthenticationStatus == AuthenticationStatuses.Authenticated)
            {
                isValid = true;
            }

            return isValid;
        }
        /// <summary>When a valid ClaimsPrincipal is not passed to this method, an Anonymous (guest) ClaimsPrincipal
        /// is constructed and authenticated AS LONG AS THE ResourceType is Anonymous.</summary>
        /// <param name="resourceType">Can be Anonymous, Unknown or Secured.</param>
        /// <param name="incomingPrincipal">A valid ClaimsPrincipal.</param>
        /// <param name="password">A valid password to match with the Username and LocationId in the incoming Principal
        /// or the call to authenticate will fail.</param>
        public void Authenticate(ResourceTypes resourceType, ClaimsPrincipal incomingPrincipal, string password)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            ClaimsPrincipal principal = null;

            try
            {
                // The state is cleared and an exception is thrown. The catch block below swaps it
                // for a generic SecurityException, so the specific text reaches only the log and
                // ValidationErrorMessage.
                if (resourceType == ResourceTypes.Unknown)
                {
                    _validationErrMsg = "Unable to authenticate with a Resource Type equal to Unknown.";
                    _currentAuthStatus = AuthenticationStatuses.Unknown;
                    _currentPrincipal = null;
                    _activityDateTime = DateTime.Now;
                    throw new SecurityException(String.Format("Authentication error: {0}", _validationErrMsg));
                }

                // The incomingPrincipal and password are ignored on this path.
                if (resourceType == ResourceTypes.Anonymous)
                {
                    _validationErrMsg = String.Empty;
                    List<Claim> anonymousClaims = new List<Claim>();
                    //A guest user gets these claims...
                    anonymousClaims.Add(new Claim(ClaimTypes.Anonymous, "true"));
                    anonymousClaims.Add(new Claim(ClaimTypes.Name, "Anonymous User"));

                    principal = new ClaimsPrincipal(new ClaimsIdentity(anonymousClaims, "Custom"));
                    // Detaching the handler means a timer left from an earlier Secured session can
                    // no longer abandon this guest session.
                    if (_timer != null)
                    {
                        _timer.TimedOut -= SessionTimer_TimedOut;
                    }
                    _currentPrincipal = principal;
                    _currentAuthStatus = AuthenticationStatuses.Authenticated;
                }

                if (resourceType == ResourceTypes.Secured)
                {
                    // On failure IsValidPrincipal stores the reason in _validationErrMsg, which
                    // the else branch below puts into its exception.
                    if (IsValidPrincipal(incomingPrincipal, password))
                    {
                        UserServiceSetting deviceService = _sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
                        ServiceEnvironment env = _sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.ServiceEnvironmentMapping;
                        // The client is built from the endpoint name of the selected service
                        // environment, and the device service's own username and password are set
                        // as client credentials.
                        _deviceClient = new deviceClient(env.EndPointName);
                        _deviceClient.ClientCredentials.UserName.UserName = deviceService.Username;
                        _deviceClient.ClientCredentials.UserName.Password = deviceService.Password;

                        //Authenticate with the web service...
                        ClaimsIdentity claimsIdentity = (ClaimsIdentity)incomingPrincipal.Identity;
                        // The locationid claim text is turned into a number, so "42" becomes 42.
                        // Non-numeric text throws FormatException, which the catch block below
                        // turns into the generic SecurityException.
                        deviceSession session = _deviceClient.authenticate(claimsIdentity.FindFirst("username").Value,
                            password, Convert.ToInt64(claimsIdentity.FindFirst("locationid").Value));

                        // A null session or a userId of 0 or less sets the status to Error without
                        // throwing. No event is raised, so callers must check
                        // CurrentAuthenticationStatus.
                        if(session != null && session.userId > 0)
                        {
                            // The new principal holds the names, userid and idletimeout returned
                            // by the service; the incoming username and locationid claims are not
                            // copied into it.
                            principal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim>
                        {
                            new Claim(ClaimTypes.GivenName, session.userFirstName),
                            new Claim(ClaimTypes.Surname, session.userLastName),
                            new Claim("userid", Convert.ToString(session.userId)), //This creates a custom 'userid' claim
                            new Claim("idletimeout", Convert.ToString(session.idleTimeout))
                        }, "Custom"));

                            //Tell the session timer to start it's timer to detect any inactivity...
                            if (_timer != null)
                            {
                                _timer.TimedOut -= SessionTimer_TimedOut;
                            }
                            // idleTimeout is taken as minutes. A value of zero or less makes
                            // SessionTimer throw ArgumentException, and authentication then fails
                            // with the generic SecurityException.
                            _timer = new SessionTimer(session.idleTimeout);
                            _timer.TimedOut += SessionTimer_TimedOut;

                            _currentPrincipal = principal;
                            _currentAuthStatus = AuthenticationStatuses.Authenticated;
                        }
                        else
                        {
                            principal = null;
                            _currentPrincipal = null;
                            _currentAuthStatus = AuthenticationStatuses.Error;
                        }
                    }
                    else
                    {
                        throw new SecurityException(String.Format("Authentication error: {0}", _validationErrMsg));
                    }
                }

                // Notify listeners interested in authentication...
                if (_currentAuthStatus == AuthenticationStatuses.Authenticated)
                {
                    // Only a status of Authenticated raises the event, so the Error outcome above
                    // stays silent.
                    OnStatusChanged(new SessionManagerEventArgs(SessionManagerEventArgs.SessionStatus.AUTHENTICATED, "User authenticated."));
                }

                // Reached only when no exception occurred, including after the Error outcome.
                _activityDateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                string errMsg = String.Format("Authentication error: {0}-{1}", ex.Source, ex.Message);
                _Logger.Error(errMsg);

                //Don't display specific error to client user, this info will be logged...
                errMsg = "Authentication error: Check credentials and try again.";

                // The original exception is not attached; its source and message exist only in the
                // log entry above.
                throw new SecurityException(errMsg);
            }
        }

        /// <summary>
        /// SessionTimer raises TimedOut from its System.Threading.Timer callback, so this handler
        /// and the events that follow run on a thread-pool thread.
        /// </summary>
        private void SessionTimer_TimedOut(object sender, EventArgs e)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            AbandonSession();
        }

        /// <summary>
        /// Public, so it can also end a session on demand. Listeners receive the TIMEDOUT status
        /// whatever the cause.
        /// </summary>
        public void AbandonSession()
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            if(_timer != null)
            {
                _timer.TimedOut -= SessionTimer_TimedOut;
            }
            _currentAuthStatus = AuthenticationStatuses.Unknown;
            _currentPrincipal = null;
            _activityDateTime = DateTime.Now;

            // Notify listeners interested in authentication...
            OnStatusChanged(new SessionManagerEventArgs(SessionManagerEventArgs.SessionStatus.TIMEDOUT, "The current session timed out."));
            // Listeners see StatusChanged first and then SessionTimedOut.
            OnSessionTimedOut(new EventArgs());
        }

        /// <summary>
        /// Resetting zeroes the timer's idle tick count. A timer that has already timed out has
        /// disposed its System.Threading.Timer and no longer ticks, so a new session needs
        /// Authenticate again.
        /// </summary>
        public void ActivityOccured()
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            if(_timer != null)
            {
                _timer.ResetTimer();
            }
            _activityDateTime = DateTime.Now;
        }

        protected void OnSessionTimedOut(EventArgs e)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            if (SessionTimedOut != null)
            {
                // Subscribers receive null as the EventArgs.
                SessionTimedOut(this, null);
            }
        }

        protected void OnStatusChanged(SessionManagerEventArgs e)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            if (StatusChanged != null)
            {
                StatusChanged(this, e);
            }
        }

        /// <summary>
        /// Checks only that the password is non-empty and that the username and locationid claims
        /// are non-empty. The real credential check is the service call in Authenticate.
        /// </summary>
        private bool IsValidPrincipal(ClaimsPrincipal incomingPrincipal, string password)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            bool isValid = false;
            if (String.IsNullOrEmpty(password))
            {
                _validationErrMsg = "The password can not be null or empty";
                isValid = false;
                return isValid;
            }

            // The cast requires the principal's identity to be a ClaimsIdentity; a null principal
            // throws NullReferenceException here.
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)incomingPrincipal.Identity;

            // FindFirst returns null when a claim is absent, so an identity that lacks either
            // claim throws NullReferenceException. Authenticate turns that into the generic
            // SecurityException.
            if (String.IsNullOrEmpty(claimsIdentity.FindFirst("username").Value)
                || String.IsNullOrEmpty(claimsIdentity.FindFirst("locationid").Value))
            {
                _validationErrMsg = "The username and location id are all required to authenticate.";
                isValid = false;
            }
            else
            {
                _validationErrMsg = String.Empty;
                isValid = true;
            }

            return isValid;
        }

        #endregion
    }
}
