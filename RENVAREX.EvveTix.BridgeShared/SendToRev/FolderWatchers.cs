/*
 * Watches the folders of enabled device profiles and turns each file found there into a queued
 * FileWorkFlowItem. The constructor keeps only enabled DeviceConfigProfile entries, queues the
 * files already in those folders, and then starts one FileSystemWatcher per existing folder. Each
 * new file is matched back to its profile by folder and filtered by that profile's UPLOAD rules in
 * ProcessFile. Files that pass are handed to the controller's queue. Dispose releases the watchers
 * held in _watchers.
 */
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class FolderWatchers : IDisposable
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(FolderWatchers).Name);

        /// <summary>
        /// Null when the constructor got no profiles or an empty collection; the scan and the
        /// watcher setup then both do nothing.
        /// </summary>
        private List<DeviceConfigProfile> _enabledDeviceProfiles = null;

        private List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
        
        private SendToRevController _controller = null;

        /// <summary>
        /// Exposes the list itself, so a replacement list set here is what Dispose later walks.
        /// </summary>
        public List<FileSystemWatcher> WatchersList { get => _watchers; set => _watchers = value; }

        #region Constructors

        /// <summary>
        /// _enabledDeviceProfiles and _controller are set before the scan because ProcessFile
        /// reaches the controller and both later steps read the profiles. Existing files are queued
        /// before any watcher is enabled.
        /// </summary>
        public FolderWatchers(ObservableCollection<ConfigProfileBase> userProfiles, SendToRevController controller)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            _enabledDeviceProfiles = GetEnabledDeviceProfiles(userProfiles);
            _controller = controller;
            CheckforExistingFiles();
            InitializeWatchers();

            Message = "Done with the FolderWatchers constructor.";
            _Logger.Info(Message);

        }

        #endregion

        #region Publics


        #region Initialize Folder Watchers
        /// <summary>
        /// A profile whose folder is missing is logged as an error and skipped rather than
        /// throwing. Apart from the Created handler, watchers keep FileSystemWatcher defaults, so
        /// subfolders are not watched and changes, renames and deletions raise nothing here. Each
        /// call adds fresh watchers to _watchers.
        /// </summary>
        public void InitializeWatchers()
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            if (_enabledDeviceProfiles != null && _enabledDeviceProfiles.Count > 0)
            {
                foreach (DeviceConfigProfile p in _enabledDeviceProfiles)
                {
                    if (Directory.Exists(p.FolderPath))
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher(p.FolderPath);
                        watcher.EnableRaisingEvents = true;
                        watcher.Created += new FileSystemEventHandler(Watcher_NewFileCreated);
                        _watchers.Add(watcher);
                        Message = $"Enabled User Profile name: {p.Name} watching existing folder {p.FolderPath}";
                        _Logger.Info(Message);
                    }
                    else
                    {
                        Message = $"Watched Folder Error: User Profile named {p.Name} is attemping to watch {p.FolderPath} which does not exist.";
                        _Logger.Error(Message);
                    }
                }
            }

            Message = "Done initializing watchers.";
            _Logger.Info(Message);

        }
        #endregion

        #region Check for existing files method
        /// <summary>
        /// Scans each existing folder of an enabled profile once and runs every file through the
        /// same ProcessFile rules as new files. GetFiles lists only top-level files, so a folder
        /// holding only subfolders passes the length check yet queues nothing.
        /// </summary>
        private void CheckforExistingFiles()
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            if (_enabledDeviceProfiles != null && _enabledDeviceProfiles.Count > 0)
            {
                foreach (DeviceConfigProfile p in _enabledDeviceProfiles)
                {
                    if (Directory.Exists(p.FolderPath))
                    {
                        DirectoryInfo dInfo = new DirectoryInfo(p.FolderPath);
                        Message = "Checking Profile named: " + p.Name + " watched directory " + p.FolderPath + " for existing files.";

                        if (dInfo.GetFileSystemInfos().Length > 0)
                        {
                            foreach (FileInfo fileInfo in dInfo.GetFiles())
                            {
                                ProcessFile(fileInfo, p);
                            }
                        }
                        else
                        {
                            Message = "No existing files found.";
                            _Logger.Info(Message);
                        }
                    }
                    else
                    {
                        Message = "The directory " + p.FolderPath + " for Profile named " + p.Name + " does NOT exist.";
                        _Logger.Warn(Message);
                    }
                }
            }
            else
            {
                Message = "Check for Existing Files skipped, there are no enabled Config Profiles.";
                _Logger.Info(Message);
            }

            Message = "Done checking for existing files.";
            _Logger.Info(Message);
        }
        #endregion

        #endregion

        #region Events

        /// <summary>
        /// FileSystemWatcher raises Created on a thread-pool thread, so this handler and the
        /// controller call it leads to run off the constructing thread. The profile is looked up
        /// again from the file's folder; if none matches, configProfile is null and ProcessFile
        /// queues the file unfiltered.
        /// </summary>
        private void Watcher_NewFileCreated(object sender, FileSystemEventArgs e)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            FileInfo fileInfo = new FileInfo(e.FullPath);

            Message = String.Format("New file {0} created {1}", fileInfo.Name, fileInfo.CreationTime);
            _Logger.Info(Message);

            var configProfile = GetParentConfigProfile(fileInfo);

            
            ProcessFile(fileInfo, configProfile);

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// With no profile or no filter rules, the file is always queued. Otherwise only UPLOAD
        /// rules with FILETYPE matching are checked, and a file that matches none is dropped.
        /// </summary>
        private void ProcessFile(FileInfo fileInfo, ConfigProfileBase configProfile)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            Message = $"Processing file {fileInfo.FullName} from profile {configProfile?.Name}.";
            _Logger.Info(Message);

            // For example, a profile with a single DOWNLOAD rule has a non-empty rule list but no
            // UPLOAD FILETYPE rule, so it drops every file, while the same profile with an empty
            // list queues everything. The first matching rule ends the loop, so each call queues a
            // file at most once.
            if( configProfile != null 
                && configProfile.FilterRules != null 
                && configProfile.FilterRules.Count > 0 )
            {
                foreach (var filter in configProfile.FilterRules)
                {
                    if(filter.FilterType == FilterActionType.UPLOAD 
                        && filter.MatchType == MatchType.FILETYPE
                        && filter.FilterMatch.IsMatch( fileInfo))
                    {
                        CreateQueuedWorkFlowItem(fileInfo, configProfile);
                        return; // we got a single file inclusion match so we are done
                    }
                }
            }
            else
            {
                CreateQueuedWorkFlowItem(fileInfo, configProfile);
            }

        }

        /// <summary>
        /// _controller is used without a null check, so the controller passed to the constructor
        /// must not be null.
        /// </summary>
        private void CreateQueuedWorkFlowItem(FileInfo fileInfo, ConfigProfileBase configProfile)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            // Create new workflow item
            FileWorkFlowItem workFlowItem = new FileWorkFlowItem(fileInfo, configProfile);

            // Add workflow item to the queue
            _controller.AddWorkItemToQueue(workFlowItem);
        }

        /// <summary>
        /// Returns null for a null or empty collection, and otherwise a list that may be empty. For
        /// example, three profiles, two of them DeviceConfigProfile and one of those enabled, yield
        /// a one-item list; profiles of other types are never watched.
        /// </summary>
        private List<DeviceConfigProfile> GetEnabledDeviceProfiles(ObservableCollection<ConfigProfileBase> allUserConfigProfiles)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            List<DeviceConfigProfile> enabledProfiles = null;

            if (allUserConfigProfiles != null && allUserConfigProfiles.Count > 0)
            {
                enabledProfiles = allUserConfigProfiles.OfType<DeviceConfigProfile>().Where(p => p.IsEnabled).ToList();
                Message = $"There are {enabledProfiles.Count} enabled User Configuration Profiles.";
                _Logger.Info(Message);
            }

            return enabledProfiles;
        }

        /// <summary>
        /// Returns null when there are no enabled profiles or when none of them watches the file's
        /// folder.
        /// </summary>
        private ConfigProfileBase GetParentConfigProfile(FileInfo fileInfo)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            ConfigProfileBase configProfile = null;

            if (this._enabledDeviceProfiles != null && _enabledDeviceProfiles.Count > 0)
            {
                // Full paths are compared without a trailing separator and ignoring case, so a
                // FolderPath of "C:\scans\" matches the DirectoryName "C:\Scans". When several
                // profiles share a folder, the first one wins.
                configProfile = _enabledDeviceProfiles.Where(p => p.IsWatchedFolder(fileInfo.DirectoryName)).FirstOrDefault();
                if (configProfile != null)
                {
                    Message = $"Parent user configuration profile for " + fileInfo.Directory.Name + " is " + configProfile.Name;
                    _Logger.Info(Message);
                }
            }
            return configProfile;
        }


        #endregion


        #region IDisposable Support
        /// <summary>
        /// Set by the first disposal; after that, Dispose only logs.
        /// </summary>
        private bool _disposedValue = false;

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~FolderWatchers()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The first call disposes each watcher in _watchers, whichever path makes it; the list
        /// keeps its entries afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            var Message = $"Class {MethodInfo.GetCurrentMethod().ReflectedType.Name} Method {MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            if (!_disposedValue)
            {
                foreach (FileSystemWatcher watcher in _watchers)
                {
                    Message = string.Format("Disposing the FileSystemWatcher for {0}", watcher.Path);
                    _Logger.Info(Message);

                    watcher.Dispose();

                }

                _disposedValue = true;
            }
        }
        #endregion
 
    }

}
