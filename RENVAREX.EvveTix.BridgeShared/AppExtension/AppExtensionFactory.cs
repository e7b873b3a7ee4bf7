/*
 * Loads an extension's assembly once per app domain and creates the named class as a token or a
 * local extension. Token extensions are built with their parameterless constructor, local ones
 * with a constructor taking the shared settings and the runtime context. A wrong class name or
 * base class surfaces as an exception to the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// Creates an extension from its assembly name and full class name. The assembly is loaded
    /// from the installed app folder, the folder of this assembly.
    /// </summary>
    public static class AppExtensionFactory
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppExtensionFactory).Name);

        public static TokenAppExtensionBase CreateTokenAppExtension(string assemblyName, string className)
        {
            string methodInfo = string.Format("Method {0}.{1} called for {2} in {3}.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, className, assemblyName);
            _Logger.Info(methodInfo);

            // The true argument makes a class name missing from the assembly throw instead of
            // returning null.
            Type appExtType = LoadAppExtAssembly(assemblyName).GetType(className, true);
            return (TokenAppExtensionBase)Activator.CreateInstance(appExtType);
        }

        public static LocalAppExtensionBase CreateLocalAppExtension(string assemblyName, string className, SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext extRuntimeContext)
        {
            string methodInfo = string.Format("Method {0}.{1} called for {2} in {3}.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, className, assemblyName);
            _Logger.Info(methodInfo);

            Type appExtType = LoadAppExtAssembly(assemblyName).GetType(className, true);
            // Activator picks the public constructor matching the two arguments, so the class
            // needs one of that shape.
            return (LocalAppExtensionBase)Activator.CreateInstance(appExtType, sharedConfigSettings, extRuntimeContext);
        }

        /// <summary>
        /// Returns the assembly if it is already loaded, otherwise loads it from the installed app
        /// folder.
        /// </summary>
        internal static Assembly LoadAppExtAssembly(string assemblyName)
        {
            // Matching an assembly already in the app domain by simple name, ignoring case, keeps
            // it from being loaded a second time when several extensions live in it.
            Assembly appExtAssembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(p => string.Equals(p.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));

            if (appExtAssembly == null)
            {
                string assemblyFullFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), assemblyName + ".dll");
                _Logger.Info(string.Format("Loading the extension assembly {0}.", assemblyFullFilename));
                appExtAssembly = Assembly.LoadFrom(assemblyFullFilename);
            }

            return appExtAssembly;
        }
    }
}
