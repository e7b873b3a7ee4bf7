using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// The run-time arguments an extension is started with, e.g.
    /// /ActionType:Folder /AppExtension:&lt;assembly&gt; /Class:&lt;full class name&gt; /Folder:&lt;path&gt;.
    /// Keys are matched without regard to case.
    /// </summary>
    public class AppExtRuntimeContext
    {
        /// <summary>
        /// None, Send and Config are the older names of Default, Folder and Configuration.
        /// </summary>
        public enum ActionTypes
        {
            Default = 0,
            Folder = 1,
            Configuration = 2,
            Start = 3,
            Share = 4,
            None = Default,
            Send = Folder,
            Config = Configuration
        }

        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppExtRuntimeContext).Name);

        private const string _actionTypeKey = "ActionType";

        private Dictionary<string, string> _runTimeArguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private ActionTypes _currentActionType = ActionTypes.Default;

        public Dictionary<string, string> RunTimeArguments
        {
            get { return _runTimeArguments; }
        }

        public ActionTypes CurrentActionType
        {
            get { return _currentActionType; }
        }
        #endregion

        #region constructors
        public AppExtRuntimeContext()
        {
        }

        public AppExtRuntimeContext(Dictionary<string, string> runTimeArguments, ActionTypes actionType)
        {
            if (runTimeArguments != null)
            {
                foreach (KeyValuePair<string, string> argument in runTimeArguments)
                {
                    _runTimeArguments[argument.Key] = argument.Value;
                }
            }
            _currentActionType = actionType;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Reads every /Key:Value argument. The split is at the first ':', so a value may hold a
        /// path such as /Folder:C:\Temp. Anything else, such as the exe path that comes first when
        /// the arguments are forwarded from a second instance, is skipped.
        /// </summary>
        public void PopulateRuntimeArguments(string[] cliArgs)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            if (cliArgs != null)
            {
                foreach (string cliArg in cliArgs)
                {
                    if (string.IsNullOrEmpty(cliArg))
                        continue;

                    string argument = cliArg.Trim().Trim('"');
                    int separatorIndex = argument.IndexOf(':');
                    if (!argument.StartsWith("/") || separatorIndex < 2)
                    {
                        _Logger.Info(string.Format("Skipping the argument {0}, it is not of the form /Key:Value.", argument));
                        continue;
                    }

                    string key = argument.Substring(1, separatorIndex - 1).Trim().Trim('"');
                    string value = argument.Substring(separatorIndex + 1).Trim().Trim('"');
                    _runTimeArguments[key] = value;
                }
            }

            string actionType;
            ActionTypes parsedActionType;
            if (_runTimeArguments.TryGetValue(_actionTypeKey, out actionType) && Enum.TryParse(actionType, true, out parsedActionType))
            {
                _currentActionType = parsedActionType;
            }
            else
            {
                _currentActionType = ActionTypes.Default;
            }

            _Logger.Info(string.Format("The current action type is {0}.", _currentActionType));
        }
        #endregion
    }
}
