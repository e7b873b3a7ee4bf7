/*
 * Runs one local extension on a folder as a single pass, once per decorator, after the wrapped
 * manager's Execute. ExecuteAction builds the extension, configures it first if needed, then runs
 * Initialize, Execute and Cleanup back to back on the calling pool thread, and reports Begin
 * followed by Complete or InError. The wrapped manager's Disabled is held until the pass has
 * ended.
 */
using System;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// The folder action (/ActionType:Folder): after the wrapped manager has executed, runs the
    /// local extension named by /AppExtension: and /Class: once; the extension reads /Folder:
    /// from the runtime context.
    /// </summary>
    public class FolderActionManagerDecorator : ActionManagerDecorator
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(FolderActionManagerDecorator).Name);

        public FolderActionManagerDecorator(ActionManagerBase actionManager, SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
            : base(actionManager, sharedConfigSettings, runtimeContext)
        {
        }

        protected override void ExecuteAction()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            LocalAppExtensionBase appExtension = null;
            try
            {
                string className = RuntimeContext.RunTimeArguments["Class"];
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Begin, string.Format("Running {0} on the folder {1}.", className, RuntimeContext.RunTimeArguments["Folder"]));

                appExtension = AppExtensionFactory.CreateLocalAppExtension(RuntimeContext.RunTimeArguments["AppExtension"], className, SharedConfigSettings, RuntimeContext);
                appExtension.ExtensionStatusChanged += AppExtension_ExtensionStatusChanged;

                // An unconfigured extension is offered its configuration first; CanExecute below
                // then decides whether the pass runs at all.
                if (!appExtension.IsConfigured())
                {
                    appExtension.Configure();
                }

                if (appExtension.CanExecute())
                {
                    // The three calls run back to back, so the extension's whole work finishes
                    // before Complete is reported; an exception in any of them skips the rest and
                    // is reported as InError.
                    appExtension.Initialize();
                    appExtension.Execute();
                    appExtension.Cleanup();
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.Complete, string.Format("{0} has run on the folder {1}.", className, RuntimeContext.RunTimeArguments["Folder"]));
                }
                else
                {
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, string.Format("{0} can not run on the folder {1}.", className, RuntimeContext.RunTimeArguments["Folder"]));
                }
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
                // Runs on success, refusal and failure alike, so the held Disabled always follows
                // the final status of the pass.
                RaiseWrappedDisabled();
            }
        }
    }
}
