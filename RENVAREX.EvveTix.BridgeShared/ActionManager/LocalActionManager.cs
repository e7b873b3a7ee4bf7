/*
 * Keeps one local extension running across a settings cycle. Initialize creates the extension from
 * the settings and checks it, reporting Disabled when it is not configured or cannot execute, and
 * Ready after its Initialize. Only then does Execute start it and Cleanup stop it, with _isReady
 * carrying that outcome between the three calls. Every failure is caught and reported as InError,
 * so none of the calls throws to the caller.
 */
using System;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// Runs the always-on local extension named by the SendToRevStartupAssembly and
    /// SendToRevStartupClass settings (the SendToRev folder watchers): Initialize creates and
    /// prepares it, Execute starts it and Cleanup stops it.
    /// </summary>
    public class LocalActionManager : ActionManagerBase
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(LocalActionManager).Name);

        private LocalAppExtensionBase _appExtension;
        /// <summary>
        /// True only between a successful Initialize of the extension and the next Cleanup; Execute
        /// and Cleanup skip the extension's work while it is false.
        /// </summary>
        private bool _isReady;
        #endregion

        #region constructors
        public LocalActionManager(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
            : base(sharedConfigSettings, runtimeContext)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);
        }
        #endregion

        #region ActionManagerBase
        public override void Initialize()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                // Reset before anything can fail, so after a failed or disabled Initialize the
                // following Execute does nothing.
                _isReady = false;
                _appExtension = AppExtensionFactory.CreateLocalAppExtension(SharedConfigSettings.SendToRevStartupAssembly, SharedConfigSettings.SendToRevStartupClass, SharedConfigSettings, RuntimeContext);
                // Subscribed before the checks, so statuses the extension raises while checking or
                // initializing reach the window as Running or InError.
                _appExtension.ExtensionStatusChanged += AppExtension_ExtensionStatusChanged;

                if (!_appExtension.IsConfigured())
                {
                    // Disabled ends the window's listening for this cycle; a decorator holding
                    // Disabled keeps it back until its own run has ended. The extension stays
                    // subscribed until Cleanup unsubscribes it.
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.Disabled, string.Format("The local extension {0} is not configured.", SharedConfigSettings.SendToRevStartupClass));
                    return;
                }

                if (!_appExtension.CanExecute())
                {
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.Disabled, string.Format("The local extension {0} can not execute.", SharedConfigSettings.SendToRevStartupClass));
                    return;
                }

                _appExtension.Initialize();
                _isReady = true;
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Ready, string.Format("The local extension {0} is ready.", SharedConfigSettings.SendToRevStartupClass));
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
        }

        public override void Execute()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                // A manager that never became ready stays silent here, because Initialize has
                // already reported its Disabled or InError.
                if (_isReady)
                {
                    _appExtension.Execute();
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.Running, string.Format("The local extension {0} is running.", SharedConfigSettings.SendToRevStartupClass));
                }
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
        }

        /// <summary>
        /// Waits for the extension to stop its work.
        /// </summary>
        public override void Cleanup()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                if (_appExtension != null)
                {
                    // Cleanup runs on the UI thread and waits for the extension's work, so the
                    // extension's statuses no longer reach the window from here on.
                    _appExtension.ExtensionStatusChanged -= AppExtension_ExtensionStatusChanged;
                    // An extension that was created but never initialized is not cleaned up and
                    // reports no Complete.
                    if (_isReady)
                    {
                        _appExtension.Cleanup();
                        OnStatusChanged(ActionManagerStatusEventArgs.Status.Complete, string.Format("The local extension {0} has stopped.", SharedConfigSettings.SendToRevStartupClass));
                    }
                }
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
            finally
            {
                // Cleared even after a failure, so the next cycle after a settings save starts
                // with a new extension from Initialize.
                _appExtension = null;
                _isReady = false;
            }
        }
        #endregion
    }
}
