/*
 * Supplies the folders the bridge works with: the machine-wide application data folder for the
 * running product, the folder holding this assembly, and the current user's Startup folder. It
 * also offers a helper that copies a file to a .bak and can delete the original. Every public
 * method first logs its own class and method name, read from the current stack frame.
 * GetCommonAppDataPath creates its folder when missing and sets the access grants on every call,
 * so repeated calls apply the same grants again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Windows.Forms;

using RENVAREX.EvveTix.BridgeShared.Security;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public static class ConfigSettingsHelper
    {
        #region fields
        // Dependencies....
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(ConfigSettingsHelper).Name);
        #endregion fields

        #region methods
        // Get (and create, if needed) the common application data path for the company and product,
        // granting Administrators full control and Users modify rights on it.
        public static string GetCommonAppDataPath()
        {
            // Frame 0 is this method itself, so the log line names ConfigSettingsHelper and
            // GetCommonAppDataPath.
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            string commonapplicationdataPath = string.Empty;

            try
            {
                // Under the unit-test host the product name is the host's own, so a fixed folder
                // is used instead of one built from it.
                if (Application.ProductName == "Microsoft.TestHost")
                {
                    commonapplicationdataPath = @"C:\renvarex-projects\renvarex-bridge\renvarex-bridge-client\EvveTix\zzUnitTests\bin\Debug";
                }
                else
                {
                    // With CompanyName X and ProductName Y this gives the common application data
                    // folder followed by X\Y.
                    commonapplicationdataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Application.CompanyName, Application.ProductName);
                }
                outInfo = string.Format("Checking for directory {0}", commonapplicationdataPath);
                _Logger.Info(outInfo);

                if (!Directory.Exists(commonapplicationdataPath))
                {
                    // CreateDirectory also makes any missing parent folder, such as the company
                    // folder on a first run.
                    Directory.CreateDirectory(commonapplicationdataPath);
                    outInfo = string.Format("Directory {0} did not exist, but it was created.", commonapplicationdataPath);
                    _Logger.Info(outInfo);
                }

                // Only exceptions whose inner exception is a PlatformNotSupportedException or
                // UnauthorizedAccessException are caught here. Any other failure goes to the outer
                // handler, which logs it and rethrows.
                try
                {

                // Administrators get full control first; the grant for Users below passes Modify
                // as the rights instead.
                string user = "Administrators";
                SecurityHelper.SetFullControlonDirectory(commonapplicationdataPath, user);
                outInfo = string.Format("Set Full Control for {0} on: {1}", user, commonapplicationdataPath);
                _Logger.Info(outInfo);

                // Every user reads and writes the settings here, but may not change who else can.
                user = "Users";
                SecurityHelper.SetFullControlonDirectory(commonapplicationdataPath, user, FileSystemRights.Modify);
                outInfo = string.Format("Set Modify for {0} on: {1}", user, commonapplicationdataPath);
                _Logger.Info(outInfo);
                }
                catch (Exception ex) when (ex.InnerException is PlatformNotSupportedException || ex.InnerException is UnauthorizedAccessException)
                {
                    // A platform without Windows ACLs has no grants to set, and a user who may not
                    // change them finds them set by the folder's owner; the folder is used as it is.
                    _Logger.Warn(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with throw;, which keeps the original
                // stack trace for the caller.
                outInfo = string.Format("{0}.{1} exception: {2}-{3}", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name,
                                                                      new StackTrace().GetFrame(0).GetMethod().Name,
                                                                      ex.Source, ex.Message);
                _Logger.Error(outInfo);
                throw;
            }

            // The path is also returned when setting the grants failed and was only logged as a
            // warning.
            return commonapplicationdataPath;
        }

        // Get the directory of the installed app, from the location of this assembly.
        public static string GetInstalledAppPath()
        {
            string outInfo = string.Format("Class {0} Method {1} called.", new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name, new StackTrace().GetFrame(0).GetMethod().Name);
            _Logger.Info(outInfo);

            // Location is the path of the loaded assembly file, so Bridge.dll loaded from
            // C:\Program Files\X gives C:\Program Files\X, with no trailing separator.
            FileInfo fileInfo = new FileInfo(Assembly.GetAssembly(typeof(ConfigSettingsHelper)).Location);
            return fileInfo.DirectoryName;
        }

        // Get the current user's Startup folder, which lets the configuration tool run when Windows starts.
        public static string GetStartupPath()
        {
            string outInfo = "Class " + new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name + " Method " + new StackTrace().GetFrame(0).GetMethod().Name + " called.";
            _Logger.Info(outInfo);

            return Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        }

        /// <summary>
        /// Copies originalFilename to the same name with .bak appended, overwriting any earlier
        /// backup, and can delete the original afterwards. It returns the backup name. A missing
        /// original is logged as an error and thrown as a FileNotFoundException.
        /// </summary>
        public static string BackupExistingFile(string originalFilename, bool deleteOriginalFile)
        {
            string outInfo = "Class " + new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name + " Method " + new StackTrace().GetFrame(0).GetMethod().Name + " called.";
            _Logger.Info(outInfo);

            string backupFilename = originalFilename + ".bak";
            if (File.Exists(originalFilename))
            {
                File.Copy(originalFilename, backupFilename, true);
                outInfo = "The original file " + originalFilename + " was backed up to " + backupFilename + ".";
                _Logger.Info(outInfo);

                // Deletion comes only after the copy succeeded, because a failing Copy throws
                // before reaching this point.
                if (deleteOriginalFile)
                {
                    File.Delete(originalFilename);
                    outInfo = "The original file " + originalFilename + " was deleted.";
                    _Logger.Info(outInfo);
                }
            }
            else
            {
                outInfo = "The file named: " + originalFilename + " was not found.";
                _Logger.Error(outInfo);
                throw new FileNotFoundException(outInfo);
            }
            return backupFilename;
        }
        #endregion methods
    }
}
