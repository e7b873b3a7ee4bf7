/*
 * Matches the extension list in AppExtensions.json against the files present in the installed app
 * folder. Both public methods reread and deserialize the JSON on every call through
 * ReadAppExtensions. GetInstalledExtensionsInfo filters the list by installed assembly, while
 * GetAppExtInfoByObject looks up one entry by the object's full class name and throws when it is
 * absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.AppExtension
{
    /// <summary>
    /// Reads the installed extensions from the AppExtensions.json file that sits beside this
    /// assembly.
    /// </summary>
    public class AppExtInfo
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppExtInfo).Name);
        private const string _appExtensionsFilename = "AppExtensions.json";
        #endregion

        #region public methods
        /// <summary>
        /// Returns the listed extensions whose assembly is installed, i.e. a file that matches the
        /// search pattern (e.g. RENVAREX.Bridge.Extensions.*.dll) is in the installed app folder.
        /// The key is the extension's class name, because one assembly can hold several
        /// extensions.
        /// </summary>
        public Dictionary<string, AppExtInfoType> GetInstalledExtensionsInfo(string searchPattern)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            string installedAppPath = ConfigSettingsHelper.GetInstalledAppPath();
            // A null or empty pattern falls back to every dll in the folder.
            if (string.IsNullOrEmpty(searchPattern))
            {
                searchPattern = "*.dll";
            }

            // Only file names without extension are kept, e.g. Ext.A.dll becomes Ext.A, which is
            // what AssemblyName is compared with.
            List<string> installedAssemblies = Directory.GetFiles(installedAppPath, searchPattern)
                .Select(p => Path.GetFileNameWithoutExtension(p)).ToList();

            Dictionary<string, AppExtInfoType> installedExtensions = new Dictionary<string, AppExtInfoType>();
            foreach (AppExtInfoType appExtInfo in ReadAppExtensions())
            {
                // The assembly name match ignores case.
                if (installedAssemblies.Contains(appExtInfo.AssemblyName, StringComparer.OrdinalIgnoreCase))
                {
                    // Keyed through the indexer, so a class listed twice keeps its last entry
                    // instead of throwing.
                    installedExtensions[appExtInfo.AppExtClassName] = appExtInfo;
                }
                else
                {
                    _Logger.Info(string.Format("The extension {0} is listed but its assembly {1} is not installed.", appExtInfo.AppExtClassName, appExtInfo.AssemblyName));
                }
            }

            return installedExtensions;
        }

        /// <summary>
        /// Returns the entry listed for the extension object's class.
        /// </summary>
        public AppExtInfoType GetAppExtInfoByObject<T>(T appExtension)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            // FullName includes the namespace, so AppExtClassName must hold the
            // namespace-qualified name; the comparison below is case-sensitive, unlike the
            // assembly match above.
            string className = appExtension.GetType().FullName;
            // When a class is listed more than once, the first entry is used here, whereas the
            // dictionary above keeps the last.
            AppExtInfoType appExtInfo = ReadAppExtensions().FirstOrDefault(p => p.AppExtClassName == className);
            if (appExtInfo == null)
            {
                methodInfo = string.Format("The extension {0} is not listed in {1}.", className, _appExtensionsFilename);
                _Logger.Error(methodInfo);
                throw new InvalidOperationException(methodInfo);
            }

            return appExtInfo;
        }
        #endregion

        #region private methods
        private List<AppExtInfoType> ReadAppExtensions()
        {
            string appExtensionsFullFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), _appExtensionsFilename);
            _Logger.Info(string.Format("Reading the installed extensions from {0}.", appExtensionsFullFilename));

            // A missing file throws from File.ReadAllText; a file holding JSON null deserializes
            // to null and becomes an empty list.
            return JsonConvert.DeserializeObject<List<AppExtInfoType>>(File.ReadAllText(appExtensionsFullFilename)) ?? new List<AppExtInfoType>();
        }
        #endregion
    }
}
