/*
 * Watches the folders of enabled user device profiles for new files and re-raises each one as a
 * DirectoryChanged event that also names the matching profile. The constructor stores the profiles
 * and builds a FileSystemWatcher for each enabled profile whose folder exists. Each watcher's
 * Created event flows into RaiseFileCreatedinWatchDirectory, which looks the profile up again and
 * calls subscribers. Setup failures are logged and rethrown, while notification failures are
 * logged and swallowed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

using log4net;
using Newtonsoft.Json;
using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public delegate void DirectoryChangedHandler(object sender, DirectoryWatcherEventArgs e);
    public class DirectoryWatchers
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(DirectoryWatchers).Name);

        private ObservableCollection<ConfigProfileBase> _userConfigProfiles;
        /// <summary>
        /// Subscribers run on the thread that raised the watcher event, which is a thread-pool
        /// thread when no synchronizing object is set.
        /// </summary>
        public event DirectoryChangedHandler DirectoryChanged;
        /// <summary>
        /// Replacing the collection after construction adds or removes no watchers. It only changes
        /// which profiles GetMatchingUserProfile searches.
        /// </summary>
        public ObservableCollection<ConfigProfileBase> UserConfigProfiles
        {
            get { return _userConfigProfiles; }
            set { _userConfigProfiles = value; }
        }

        public DirectoryWatchers(ObservableCollection<ConfigProfileBase> userConfigProfiles)
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            _userConfigProfiles = userConfigProfiles;
            // Watchers start before any caller can subscribe. A file created in that gap is logged
            // by the handler but raises no event, because DirectoryChanged is still null.
            InitializeWatchedDirectories();
        }

        /// <summary>
        /// Initializes Directory Watcher Events to watch for files created in configured user profile directories.
        /// </summary>
        public void InitializeWatchedDirectories()
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            try
            {
                if (UserConfigProfiles == null || UserConfigProfiles.Count == 0)
                {
                    _Logger.Info("Warning: There are no User Config Profiles, no directories will be watched.");
                    return;
                }

                foreach(var p in UserConfigProfiles)
                {
                    // Only UserDeviceConfigProfile entries are considered. Any other
                    // ConfigProfileBase, including UserConfigProfile, is skipped without a log
                    // entry.
                    if(p is UserDeviceConfigProfile)
                    {
                        UserDeviceConfigProfile prfl = (UserDeviceConfigProfile)p;
                        if (prfl.IsEnabled)
                        {
                            message = string.Format("Enabled User Profile name: {0} watching folder {1}", prfl.Name, prfl.FolderPath);
                            _Logger.Info(message);
                            // A missing or empty FolderPath is logged as an error and only that
                            // profile is skipped, so the loop goes on.
                            if (!string.IsNullOrEmpty(prfl.FolderPath) && Directory.Exists(prfl.FolderPath))
                            {
                                FileSystemWatcher watcher = new FileSystemWatcher(prfl.FolderPath);
                                watcher.EnableRaisingEvents = true;
                                // Only Created is subscribed, so renames, changes and deletions
                                // raise nothing. Each call of this method adds new watchers beside
                                // those from earlier calls.
                                watcher.Created += RaiseFileCreatedinWatchDirectory;

                                message = string.Format("Watched directory {0} is initialized.", prfl.FolderPath);
                            } else
                            {
                                message = string.Format("Watched Folder Error: The profile named {0} is configured to watch the folder {1} which doesn't exist.", prfl.Name, prfl.FolderPath);
                                _Logger.Error(message);
                            }
                        } else
                        {
                            message = string.Format("The User Profile named {0} is not enabled.", prfl.Name);
                            _Logger.Info(message);
                        }
                    }
                }
            } catch (Exception ex)
            {
                string errString = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(errString);
                // Rethrowing passes the failure to the caller; from the constructor, no instance
                // is returned, and watchers made before the failure are not disposed.
                throw;
            }
        }

        /// <summary>
        /// Runs for each Created notification from any watcher. Every exception inside, including
        /// one thrown by a subscriber, is logged here and not passed back.
        /// </summary>
        protected void RaiseFileCreatedinWatchDirectory(Object source, FileSystemEventArgs e)
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            try
            {
                FileInfo newFileInfo = new FileInfo(e.FullPath);
                message = string.Format("DirectoryWatchers, FileCreated with Filename: {0}, created at {1}", newFileInfo.Name, newFileInfo.CreationTime);
                _Logger.Info(message);

                if (DirectoryChanged != null) {
                    var directoryWatcherEventArgs = new DirectoryWatcherEventArgs();
                    directoryWatcherEventArgs.CurrentStatus = DirectoryWatcherEventArgs.WatcherStatus.FILECREATED;
                    directoryWatcherEventArgs.FileInfo = newFileInfo;
                    // The watchers keep no link to their profiles, so the profile is found again
                    // from the file's directory. If nothing matches, the lookup throws before
                    // subscribers are called, and that file raises no event.
                    directoryWatcherEventArgs.UserContentSourceProfile = GetMatchingUserProfile(newFileInfo.DirectoryName);
                    DirectoryChanged(this, directoryWatcherEventArgs);
                }
            }
            catch (Exception ex)
            {
                string errString = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(errString);
            }
        }

        #region HelperMethods

        /// <summary>
        /// Compares full folder paths without a trailing separator and ignoring case, so "C:\In",
        /// "C:\in\" and a relative form of it match; First() throws when nothing matches, and the
        /// caller logs that exception.
        /// </summary>
        private ConfigProfileBase GetMatchingUserProfile(string folderPath)
        {
            ConfigProfileBase matchingUserProfile = null;

            if (this.UserConfigProfiles != null && UserConfigProfiles.Count > 0)
            {
                // OfType keeps device profiles whether enabled or not. When several profiles claim
                // the same folder, First returns the earliest one in collection order.
                matchingUserProfile = UserConfigProfiles.OfType<DeviceConfigProfile>().Where(p => p.IsWatchedFolder(folderPath)).First();
            }

            return matchingUserProfile;
        }
        #endregion
    }
}
