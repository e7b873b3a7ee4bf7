/*
 * Grants a Windows account an allow rule on a directory, full control unless other rights are
 * passed, and the rule is inherited by subfolders and files. It reads the access section of the
 * directory's security descriptor, sets the rule, adds it again and writes the descriptor back.
 * When ModifyAccessRule reports no change, or any step fails, the failure is logged. It is then
 * rethrown as a plain Exception that wraps the original.
 */
namespace RENVAREX.EvveTix.BridgeShared.Security
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security.AccessControl;

    public static class SecurityHelper
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(SecurityHelper).Name);
        /// <summary>Sets the full control (or the rights given) on directory path for username.</summary>
        /// <param name="fullPath">The full path.</param>
        /// <param name="username">The username.</param>
        /// <param name="grantedRights">The rights granted, full control unless given.</param>
        /// <exception cref="System.ArgumentException">Error: The fullPath parameter has not been set.</exception>
        /// <exception cref="System.Exception">Error: Unable to modify the Access Rule for  + fullPath</exception>
        public static void SetFullControlonDirectory(string fullPath, string username, FileSystemRights grantedRights = FileSystemRights.FullControl)
        {
            string logMessage = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(logMessage);

            try
            {
                bool isModified = false;
                // Only the path is checked up front; any other bad argument surfaces from the
                // security calls below.
                if (String.IsNullOrEmpty(fullPath))
                {
                    throw new ArgumentException("Error: The fullPath parameter has not been set.", "fullPath");
                }

                // ContainerInherit | ObjectInherit with PropagationFlags.None applies the rule to
                // this directory, its subdirectories and its files.
                FileSystemAccessRule rule = new FileSystemAccessRule(username, grantedRights,
                                                                     InheritanceFlags.ContainerInherit |
                                                                     InheritanceFlags.ObjectInherit,
                                                                     PropagationFlags.None, AccessControlType.Allow);
                DirectoryInfo directoryInfo = new DirectoryInfo(fullPath);
                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl(AccessControlSections.Access);
                // AccessControlModification.Set replaces every existing allow entry for this user
                // with this rule. isModified reports whether the in-memory rule set accepted the
                // change.
                directorySecurity.ModifyAccessRule(AccessControlModification.Set, rule, out isModified);
                directorySecurity.AddAccessRule(rule);
                // Only the access section is written back, and the caller needs permission to
                // change the directory's ACL.
                directoryInfo.SetAccessControl(directorySecurity);
                
                // This check runs after SetAccessControl, so when it throws, the new rule is
                // already stored on the directory.
                if (!isModified)
                {
                    throw new Exception("Error: Unable to modify the Access Rule for " + fullPath);
                }
            }
            catch (Exception ex)
            {
                logMessage = String.Format("{0}.{1} exception: {2}-{3}",
                    MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name,
                    ex.Source, ex.Message);
                _Logger.Error(logMessage);
                // Every failure, including the ArgumentException above, reaches the caller as a
                // plain Exception. Its message is the logged text and the original exception is
                // its InnerException.
                throw new Exception(logMessage, ex);
            }
        }
    }
}
