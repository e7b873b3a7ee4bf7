/*
 * Tracks every window opened from the main window in a keyed list and ties their visibility to the
 * login session. Callers register windows through AddOrShowWindowforDisplay and drop them through
 * the two Remove methods. While no valid session exists, registered windows are hidden and a
 * UserLogin window is queued. A successful login stores its session in _sessionMgr and makes all
 * registered windows visible again, while a cancelled login clears it and a session timeout hides
 * them again. Every window change is posted to the application's dispatcher and runs later on its
 * thread, not inside the calling method.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using log4net;
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared.Security;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using System.IO;
using System.Windows.Threading;
using RENVAREX.EvveTix.BridgeShared.AppExtension;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    // This is the control of the displaying of windows. All windows that are launched from the main window are in thise list.
    // The Display Manager will handle the showing and hiding of all windows, hiding them during the login process and showing
    // them when the user logs in and closing all of them when the user logs out.
    public class DisplayManager
    {
        #region class variables
        private static ILog _Logger = LogManager.GetLogger((System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
        private SharedConfigSettings _sharedConfigSettings;
        private ConfigSettings _extConfigSettings;
        private AppExtRuntimeContext _rtContext;
        private SessionManager _sessionMgr;
        /// <summary>
        /// Keys are whatever the caller passes, such as an EncounterFileItem for the delete path,
        /// or the window itself when the key is null.
        /// </summary>
        private Dictionary<object, Window> _windowList = new Dictionary<object, Window>();
        /// <summary>
        /// Most recent login window created by DisplayLoginOnUIThread; it is not added to
        /// _windowList, so hiding all registered windows leaves it visible.
        /// </summary>
        private UserLogin _loginWindow;
        #endregion class variables

        #region constructors and class initiailizers
        /// <summary>
        /// _sessionMgr is left null here, so the first AddOrShowWindowforDisplay call takes the
        /// hide-and-prompt branch until a login succeeds.
        /// </summary>
        public DisplayManager(SharedConfigSettings sharedConfigSettings, ConfigSettings extensionConfigSettings, AppExtRuntimeContext runtimeContext)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            _sharedConfigSettings = sharedConfigSettings;
            _extConfigSettings = extensionConfigSettings;
            _rtContext = runtimeContext;
        }
        #endregion constructors and class intializers
        #region methods

        public void AddOrShowWindowforDisplay(object key, Func<Window> createWindow)
        {
            // This is to keep track of which windows are defined.
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            Window foundWindow;
            // A null key always creates a new window, which then serves as its own key; a known
            // key reuses the stored window instead of calling createWindow.
            if (key == null || !_windowList.TryGetValue(key, out foundWindow))
            {
                foundWindow = createWindow();
                if (key == null)
                {
                    key = foundWindow;
                }
                _windowList.Add(key, foundWindow);
            }
            // Check if the User is logged in or not
            if (_sessionMgr != null && _sessionMgr.SessionIsValid())
            {
                // Restores a minimized window before bringing it forward, so a reused window
                // reappears for the user.
                foundWindow.WindowState = WindowState.Normal;
                foundWindow.Activate();
                foundWindow.Show();
                // The Main Window needs to be visible for this to work. The User gets back the question after they log in.
                ChangeAllWindowsVisibility(Visibility.Visible);
            }
            else
            {
                // Hide the windows and prompt for the log in.
                ChangeAllWindowsVisibility(Visibility.Hidden);
                // The hide is queued at Background priority and the login prompt at Normal, so the
                // dispatcher shows the login window first; the new window stays registered and
                // becomes visible when a later login sets every window's Visibility to Visible.
                PromptforCredentials();
            }
        }

        public void RemoveWindowforDisplay(object keyToRemove, bool IsClosing = false)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            Window foundWindow;
            // When IsClosing is true no Close is queued and only the entry is dropped; a key that
            // is not in the list is simply ignored.
            if (_windowList.TryGetValue(keyToRemove, out foundWindow) && (!IsClosing))
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<Window>(CloseWindowOnUIThread), foundWindow);
            }
            // The entry is removed at once, before the queued close runs, so a later
            // AddOrShowWindowforDisplay with the same key creates a new window.
            _windowList.Remove(keyToRemove);
        }

        public void RemoveWindowforDisplayDelete(object keyToRemove, bool IsClosing = false, bool forceDeletion = false)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            Window foundWindow;
            // File handling is queued in both branches, after closing the window when it is
            // registered and IsClosing is false, otherwise on its own; the as cast passes null for
            // a key that is not an EncounterFileItem.
            if (_windowList.TryGetValue(keyToRemove, out foundWindow) && !IsClosing)
            {
                // BeginInvoke feeds the single argument and then the params array to the delegate
                // in order, here window, file item and forceDeletion.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<Window, EncounterFileItem, bool>(CloseWindowDeleteFileonUIThread), foundWindow, new object[] { keyToRemove as EncounterFileItem, forceDeletion });
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<EncounterFileItem, bool>(DeleteFileOnUIThread), keyToRemove as EncounterFileItem, new object[] { forceDeletion });
            }
            _windowList.Remove(keyToRemove);
        }

        #endregion methods

        #region event handlers
        /// <summary>
        /// SessionManger needs to be unsubscribed to the event so the event manager can't get swamped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SessionManager_SessionTimedOut(object sender, EventArgs e)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // The handler detaches itself because each successful login subscribes again, so
            // subscriptions do not accumulate across repeated logins.
            _sessionMgr.SessionTimedOut -= SessionManager_SessionTimedOut;
            ChangeAllWindowsVisibility(Visibility.Hidden);
            PromptforCredentials();
        }

        private void PromptforCredentials()
        {
            _Logger.Info(String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // The empty string only fits the Action<string> signature; DisplayLoginOnUIThread does
            // not read it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(DisplayLoginOnUIThread), "");
        }

        private void UserLoginWindow_LoginCancelledEvent(object sender, EventArgs e)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            if (_loginWindow != null)
            {
                _loginWindow.LoginEvent -= UserLoginWindow_LoginEvent;
                _loginWindow.LoginCancelledEvent -= UserLoginWindow_LoginCancelledEvent;
                _loginWindow.Close();
            }
            if (_sessionMgr != null)
            {
                // Dropping the session makes later AddOrShowWindowforDisplay calls prompt again,
                // and the prompt queued next asks the user again while any window is registered.
                _sessionMgr = null;
            }
            ChangeAllWindowsVisibility(Visibility.Hidden);
            PromptforCredentials();
        }

        /// <summary>
        /// User has successfully logged in.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserLoginWindow_LoginEvent(object sender, LoginEventArgs e)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // The session manager comes from the login window; if it reports invalid, windows are
            // hidden and another prompt is queued.
            _sessionMgr = e.SessionManager;
            if (_sessionMgr.SessionIsValid())
            {
                // Subscribed once per successful login and removed again by the timeout handler
                // itself.
                _sessionMgr.SessionTimedOut += SessionManager_SessionTimedOut;
                if (_loginWindow != null)
                {
                    // The handlers are detached so this manager no longer reacts to events from
                    // that login window.
                    _loginWindow.LoginEvent -= UserLoginWindow_LoginEvent;
                    _loginWindow.LoginCancelledEvent -= UserLoginWindow_LoginCancelledEvent;
                }
                ChangeAllWindowsVisibility(Visibility.Visible);
            }
            else
            {
                ChangeAllWindowsVisibility(Visibility.Hidden);
                PromptforCredentials();
            }
        }
        #endregion event handlers

        #region gui thread methods
        private void ChangeAllWindowsVisibility(Visibility data)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // Background priority runs after Normal-priority work already queued, such as the
            // login prompt.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<Visibility>(ChangeWindowsVisibilityOnUIThread), data);
        }

        private void ChangeWindowsVisibilityOnUIThread(Visibility data)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // An empty list leaves nothing to change.
            if ((_windowList != null) && (_windowList.Count > 0))
            {
                foreach (KeyValuePair<object, Window> wind in _windowList)
                {
                    wind.Value.Visibility = data;
                }
            }
        }

        private void CloseWindowDeleteFileonUIThread(Window wnd, EncounterFileItem encounterFileItem, bool forceDelete)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // Closing first disposes a FilePreview's browser controls before
            // UploadedFileHandler.DeleteOrArchive handles the file.
            CloseWindowOnUIThread(wnd);
            DeleteFileOnUIThread(encounterFileItem, forceDelete);
        }

        private void CloseWindowOnUIThread(Window wnd)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // A FilePreview's two browser controls are disposed explicitly before Close.
            if (wnd is FilePreview)
            {
                (wnd as FilePreview).wbBrowser.Dispose();
                (wnd as FilePreview).wvFilePreview.Dispose();
            }
            wnd.Close();
        }

        /// <summary>
        /// Delete the file from the File system, or move it to the archive folder.
        /// </summary>
        /// <param name="encounterFileItem"></param>
        /// <param name="forceDeletion"></param>
        private void DeleteFileOnUIThread(EncounterFileItem encounterFileItem, bool forceDeletion)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // forceDeletion is passed through unchanged; UploadedFileHandler decides between
            // deleting and archiving.
            UploadedFileHandler.DeleteOrArchive(encounterFileItem, forceDeletion);
        }

        private void DisplayLoginOnUIThread(string data)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            // A login window is shown only when at least one window is registered and
            // UIHelper.IsWindowOpen reports no UserLogin open, which keeps repeated prompts from
            // opening a second login window.
            if ((_windowList != null) && _windowList.Count > 0)
            {
                if (!UIHelper.IsWindowOpen<UserLogin>(""))
                {
                    // Each new login window replaces _loginWindow, and its events route back to
                    // the login handlers above.
                    _loginWindow = new UserLogin(_sharedConfigSettings, "Log into IxbeRio.");
                    _loginWindow.LoginEvent += new LoginDelegate(UserLoginWindow_LoginEvent);
                    _loginWindow.LoginCancelledEvent += new LoginCancelledDelegate(UserLoginWindow_LoginCancelledEvent);
                    _loginWindow.Show();
                }
            }
        }

        #endregion gui thread methods

        #region helper methods
        /// <summary>
        /// Valid means a session exists and its status is Authenticated.
        /// </summary>
        private bool SessionIsValid()
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            var valid = false;
            if ((_sessionMgr != null) && (_sessionMgr.CurrentAuthenticationStatus == AuthenticationStatuses.Authenticated))
            {
                valid = true;
            }
            return valid;
        }

        public void SessionActivity()
        {
            // Requires a prior successful login: _sessionMgr is null before one and after a
            // cancelled login, and this call and SessionLogout use it directly.
            _sessionMgr.ActivityOccured();
        }

        public void SessionLogout()
        {
            _sessionMgr.AbandonSession();
        }

        #endregion helper methods
    }
}
