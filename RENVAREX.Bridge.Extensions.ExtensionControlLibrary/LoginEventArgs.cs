using System;
using RENVAREX.EvveTix.BridgeShared.Security;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    public delegate void LoginDelegate(object sender, LoginEventArgs e);

    public delegate void LoginCancelledDelegate(object sender, EventArgs e);

    /// <summary>
    /// Carries the session manager of a successful login.
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
        public SessionManager SessionManager { get; set; }
    }
}
