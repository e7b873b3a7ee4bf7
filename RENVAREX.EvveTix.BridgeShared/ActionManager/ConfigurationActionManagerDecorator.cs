/*
 * Queues the configuration of one extension onto the UI thread and reports it through the
 * decorator's statuses. ExecuteAction only posts ConfigureAppExtension to the dispatcher, so the
 * pool thread calling Execute returns at once. ConfigureAppExtension later loads the named class,
 * builds a token or local extension from it, runs its Configure, and reports Begin followed by
 * Complete or InError. The wrapped manager's Disabled, held back by the base decorator, is raised
 * only after that run has ended.
 */
using System;
using System.Reflection;
using System.Windows;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// The configuration action (/ActionType:Configuration): after the wrapped manager has
    /// executed, opens the configuration of the token or local extension named by /AppExtension:
    /// and /Class:. Its windows need the UI thread, so Configure is queued on the application's
    /// dispatcher.
    /// </summary>
    public class ConfigurationActionManagerDecorator : ActionManagerDecorator
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigurationActionManagerDecorator).Name);

        public ConfigurationActionManagerDecorator(ActionManagerBase actionManager, SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
            : base(actionManager, sharedConfigSettings, runtimeContext)
        {
        }

        protected override void ExecuteAction()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                // BeginInvoke returns without waiting, so this catch covers only the queueing
                // itself; failures inside the configuration are reported by ConfigureAppExtension.
                Application.Current.Dispatcher.BeginInvoke(new Action(ConfigureAppExtension));
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
        }

        private void ConfigureAppExtension()
        {
            AppExtensionBase appExtension = null;
            try
            {
                string className = RuntimeContext.RunTimeArguments["Class"];
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Begin, string.Format("Configuring {0}.", className));

                string assemblyName = RuntimeContext.RunTimeArguments["AppExtension"];
                // GetType with true throws when the class is not in the loaded assembly, which
                // lands in the catch as InError; a class deriving from TokenAppExtensionBase is
                // built without the settings and runtime context.
                if (typeof(TokenAppExtensionBase).IsAssignableFrom(AppExtensionFactory.LoadAppExtAssembly(assemblyName).GetType(className, true)))
                {
                    appExtension = AppExtensionFactory.CreateTokenAppExtension(assemblyName, className);
                }
                else
                {
                    appExtension = AppExtensionFactory.CreateLocalAppExtension(assemblyName, className, SharedConfigSettings, RuntimeContext);
                }
                // The extension's own statuses are relayed while Configure runs, an EXCEPTION
                // status as InError and any other as Running.
                appExtension.ExtensionStatusChanged += AppExtension_ExtensionStatusChanged;
                appExtension.Configure();

                OnStatusChanged(ActionManagerStatusEventArgs.Status.Complete, string.Format("The configuration of {0} has ended.", className));
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
            finally
            {
                if (appExtension != null)
                {
                    appExtension.ExtensionStatusChanged -= AppExtension_ExtensionStatusChanged;
                }
                // Runs after Complete and after InError alike, so the window sees the wrapped
                // Disabled last and stops listening only once the configuration is over.
                RaiseWrappedDisabled();
            }
        }
    }
}
