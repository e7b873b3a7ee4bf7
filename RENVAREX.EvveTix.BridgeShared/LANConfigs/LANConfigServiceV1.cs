/*
 * Serves the calls that remote receivers make on the LAN configuration service: an echo, a listing
 * of the configuration files in the all-users configuration folder, and the bytes of one of those
 * files by name. Each instance loads its own LANConfigSettings on construction from a
 * configuration file in the installed app folder, named by the LANConfigsFilename app setting. The
 * listing filters the folder by the AppExtConfigSearch pattern from those settings. A download
 * resolves the requested name against the same folder and returns null for a name that lands
 * outside it or for a file that does not exist.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;

using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;

namespace RENVAREX.EvveTix.BridgeShared.LANConfigs
{
    [ServiceBehavior(Namespace = "http://services.example/evvetix/lanconfigs/v1")]
    public class LANConfigServiceV1 : ILANConfigService
    {
        #region fields
        private LANConfigSettings _lanConfigSettings;

        // Dependencies....
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(LANConfigServiceV1).Name);
        #endregion fields

        #region constructors
        public LANConfigServiceV1()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            // The host is built from the service type, so WCF creates instances through this
            // parameterless constructor, and the settings are loaded here rather than passed in.
            InitializeLocalObjects();
        }
        #endregion constructors

        #region methods
        private void InitializeLocalObjects()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            // On a new instance the field is still null, so every new instance reads the
            // configuration file again.
            if (_lanConfigSettings == null)
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
                                            new ExeConfigurationFileMap { ExeConfigFilename = GetConfigurationFileInfo().FullName }, 
                                            ConfigurationUserLevel.None);

                _lanConfigSettings = new LANConfigSettings(config);
            }
        }

        private FileInfo GetConfigurationFileInfo()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            // The name comes from the running process's own app settings; a value of
            // LANConfigs.config points to that name in the installed app folder.
            string lanConfigConfigFileName = System.Configuration.ConfigurationManager.AppSettings["LANConfigsFilename"];

            FileInfo outFileInfo = new FileInfo(Path.Combine(ConfigHelper.GetInstalledAppPath(), lanConfigConfigFileName));
            outInfo = string.Format("The assembly's config file is: {0}", outFileInfo.FullName);

            return outFileInfo.Exists ? outFileInfo : null;
        }

        #region ILANConfigService implementation
        public string Echo(string inputtoEcho)
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            return inputtoEcho;
        }

        public List<ConfigFileInfo> GetConfigFileInfoList()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            List<ConfigFileInfo> outConfigFileInfos = new List<ConfigFileInfo>();
            try
            {
                outInfo = string.Format("First we'll look for search pattern: {0} in the directory: {1}", _lanConfigSettings.AppExtConfigSearch, RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs.ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers));
                _Logger.Info(outInfo);

                // Only the top level of the folder is searched, not its subfolders.
                foreach (string file in SearchDirectoryFiles(RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs.ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers), _lanConfigSettings.AppExtConfigSearch))
                {
                    ConfigFileInfo configFileInfo = new ConfigFileInfo();

                    FileInfo tempFileInfo = new FileInfo(file);
                    // Only the file name and length are returned, and a name from this list is
                    // what GetConfigFileBytes expects.
                    configFileInfo.Filename = tempFileInfo.Name;
                    configFileInfo.Length = tempFileInfo.Length;

                    outConfigFileInfos.Add(configFileInfo);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex);
                throw ex;
            }

            return outConfigFileInfos;
        }

        private string[] SearchDirectoryFiles(string dirPath, string searchPattern)
        {
            return Directory.GetFiles(dirPath, searchPattern);
        }

        /// <summary>
        /// Adding a separator first stops a sibling folder with a longer name from matching, e.g.
        /// base C:\Cfg does not contain C:\CfgOld\a.ini. Case is ignored, as in Windows paths.
        /// </summary>
        private static bool IsWithinDirectory(string baseDirectory, string fullPath)
        {
            string prefix = baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDirectory : baseDirectory + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        public byte[] GetConfigFileBytes(string fileName)
        {
            try
            {
                // A null or empty name returns null instead of resolving to the folder itself.
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                string configDirectory = Path.GetFullPath(RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs.ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers));
                // GetFullPath resolves .. segments, so ..\other.ini from C:\Cfg becomes
                // C:\other.ini and fails the check below. A rooted fileName replaces the folder in
                // Path.Combine and is checked the same way.
                string fullFileName = Path.GetFullPath(Path.Combine(configDirectory, fileName));

                if (IsWithinDirectory(configDirectory, fullFileName) && File.Exists(fullFileName))
                {
                    using (FileStream fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
                    {
                        // The array is sized from the file's length at the time it is opened.
                        byte[] outFileData = new byte[fs.Length];
                        fs.Read(outFileData, 0, Convert.ToInt32(fs.Length));

                        return outFileData;
                    }
                }
                else
                {
                    string outInfo = string.Format("The config file named: {0} does not exist.", fileName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reached when the name fails the folder check or the file does not exist, so both
            // cases give the caller null.
            return null;
        }
        #endregion ILANConfigService implementation
        #endregion methods
    }
}
