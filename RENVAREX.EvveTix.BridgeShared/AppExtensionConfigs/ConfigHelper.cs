/*
 * Path helpers for extension configuration: the installed app path and the settings folder come
 * from ConfigSettingsHelper, and SearchForFile looks for a file by name through two directory
 * trees in turn.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs
{
    public static class ConfigHelper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigHelper).Name);

        public static string GetInstalledAppPath()
        {
            return ConfigSettingsHelper.GetInstalledAppPath();
        }

        /// <summary>
        /// The folder that holds the extension settings of the given scope.
        /// </summary>
        public static string GetConfigPathByType(SettingTypes settingType)
        {
            // Every scope, AllUsers or any other value, maps to the common application data
            // folder.
            switch (settingType)
            {
                case SettingTypes.AllUsers:
                default:
                    return ConfigSettingsHelper.GetCommonAppDataPath();
            }
        }

        /// <summary>
        /// Looks for fileName in the primary directory and its subdirectories, then in the
        /// alternate directory and its subdirectories. Returns the full filename of the first one
        /// found, or an empty string. Folders that are missing or can't be read are skipped.
        /// </summary>
        public static string SearchForFile(string primaryDirectory, string alternateDirectory, string fileName)
        {
            string methodInfo = string.Format("Method {0}.{1} called for {2}.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, fileName);
            _Logger.Info(methodInfo);

            // Without a name nothing is searched, and the empty-string result means not found.
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            // The primary tree is searched completely before the alternate one, so a file deep in
            // the primary tree wins over one at the top of the alternate.
            foreach (string directory in new string[] { primaryDirectory, alternateDirectory })
            {
                if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                {
                    string fullFilename = SearchDirectory(directory, fileName);
                    if (!string.IsNullOrEmpty(fullFilename))
                    {
                        _Logger.Info(string.Format("Found {0}.", fullFilename));
                        return fullFilename;
                    }
                }
            }

            _Logger.Info(string.Format("{0} was not found in {1} or {2}.", fileName, primaryDirectory, alternateDirectory));
            return string.Empty;
        }

        /// <summary>
        /// Depth-first: the file in the folder itself is checked before any subfolder, subfolders
        /// are searched one by one in the order GetDirectories returns, and the first hit ends the
        /// search.
        /// </summary>
        private static string SearchDirectory(string directory, string fileName)
        {
            try
            {
                string fullFilename = Path.Combine(directory, fileName);
                if (File.Exists(fullFilename))
                {
                    return fullFilename;
                }

                foreach (string subDirectory in Directory.GetDirectories(directory))
                {
                    fullFilename = SearchDirectory(subDirectory, fileName);
                    if (!string.IsNullOrEmpty(fullFilename))
                    {
                        return fullFilename;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here drops only this folder's remaining subtree; each recursive call
                // catches its own failures, so the parent goes on with its other subfolders.
                _Logger.Warn(string.Format("Unable to search {0}: {1}", directory, ex.Message));
            }

            return string.Empty;
        }
    }
}
