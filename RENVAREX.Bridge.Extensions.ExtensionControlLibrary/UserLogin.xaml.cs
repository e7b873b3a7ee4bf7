/*
 * Builds a claims principal from the typed user name and the selected device service location. It
 * authenticates a new SessionManager with the password on each Login click and hands a valid
 * session to LoginEvent subscribers. Errors of any kind, including bad settings, end up as text in
 * tbError.
 */
using System;
using System.Reflection;
using System.Security;
using System.Security.Claims;
using System.Windows;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.Security;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    /// <summary>
    /// Asks for the user's name and password and logs in through a new SessionManager, at the
    /// location of the selected device service setting. A successful login raises LoginEvent and
    /// closes the window; a failed one shows why and stays open. Cancel only raises
    /// LoginCancelledEvent, the subscriber decides what follows and closes the window.
    /// </summary>
    public partial class UserLogin : Window
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(UserLogin).Name);

        private SharedConfigSettings _sharedConfigSettings;

        public event LoginDelegate LoginEvent;
        public event LoginCancelledDelegate LoginCancelledEvent;

        public UserLogin(SharedConfigSettings sharedConfigSettings, string prompt)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            InitializeComponent();

            _sharedConfigSettings = sharedConfigSettings;
            this.tbPrompt.Text = prompt;
            this.txtUsername.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                // A missing device service setting or a LocationId that does not convert throws
                // here. The catch below shows that as "Unable to log in: " followed by the
                // message.
                long locationId = Convert.ToInt64(_sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.LocationId);
                ClaimsPrincipal principal = new ClaimsPrincipal(new UserGenericIdentity(this.txtUsername.Text, locationId, 0));

                // A new SessionManager is created on every click, so nothing from a failed attempt
                // carries over to the next one.
                SessionManager sessionManager = new SessionManager(_sharedConfigSettings);
                sessionManager.Authenticate(ResourceTypes.Secured, principal, this.pwdPassword.Password);

                if (sessionManager.SessionIsValid())
                {
                    // Subscribers receive the session before Close runs. With no subscriber, the
                    // session is dropped and the window still closes.
                    LoginEvent?.Invoke(this, new LoginEventArgs { SessionManager = sessionManager });
                    Close();
                }
                else
                {
                    // Credentials that are rejected without an exception leave the window open for
                    // another try.
                    this.tbError.Text = "The user name or password is not valid, try again.";
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);
                // A SecurityException's message is shown as it is; every other exception gets the
                // "Unable to log in: " prefix.
                this.tbError.Text = ex is SecurityException ? ex.Message : "Unable to log in: " + ex.Message;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            // Nothing here closes the window, so with no subscriber the Cancel button has no
            // visible effect.
            LoginCancelledEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
