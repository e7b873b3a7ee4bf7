/*
 * Watches one directory for new files and reports them through the DirectoryWatcherChanged event.
 * Construction, and later ConfigSettingsChanged, run InitializeWatchedDirectory, which creates the
 * watched and archive directories if they are absent and moves every file already in the watched
 * directory into the archive. Only then does it start a FileSystemWatcher with the configured
 * filter. Created and Renamed notifications both store the file in _currentFile, which is read
 * back through CurrentFile, and raise FILECREATED; archiving and initialization raise their own
 * statuses. Stop disposes the watcher, and ConfigSettingsChanged replaces it.
 */
using System;
using System.Reflection;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared
{
		#region delegates

		public delegate void DirectoryWatcherChanged(object o, DirectoryWatcherChangedEventArgs e);

		#endregion DELEGATES

		/// <summary>
		/// Carries a status and a readable message. For FILECREATED the message holds the file name
		/// and creation time, and the file itself is read from the sender's CurrentFile.
		/// </summary>
		public class DirectoryWatcherChangedEventArgs : EventArgs
		{
				/// <summary>
				/// EXISTINGFILESARCHIVED, INITIALIZED, FILECREATED and EXCEPTION are raised in this
				/// file. UNKNOWN is never raised here and is the value a parameterless instance
				/// starts with.
				/// </summary>
				public enum Status
				{
						UNKNOWN,
						EXISTINGFILESARCHIVED,
						INITIALIZED,
						FILECREATED,
						EXCEPTION
				}

				private Status _status;
				public Status CurrentStatus
				{
						get { return _status; }
						set { _status = value; }
				}

				private string _message = string.Empty;
				public string Message
				{
						get { return _message; }
						set { _message = value; }
				}

				public DirectoryWatcherChangedEventArgs() { }
				public DirectoryWatcherChangedEventArgs(Status status, string message)
				{
						_status = status;
						_message = message;
				}
		}
		public class DirectoryWatcher
		{
				private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(DirectoryWatcher).Name);
				/// <summary>
				/// No SynchronizingObject is set on the FileSystemWatcher, so FILECREATED
				/// subscribers are called on the watcher's worker threads and must marshal to a UI
				/// thread themselves.
				/// </summary>
				public event DirectoryWatcherChanged DirectoryWatcherChanged;

				private SharedConfigSettings _sharedConfigSettings;
				private System.IO.FileSystemWatcher _dirWatcher;
				private string _pathtoWatch = string.Empty;
				private string _pathForArchive = string.Empty;

                /// <summary>
                /// Used whenever a null or empty filter is passed. Once it has been replaced, a
                /// later empty filter keeps the previous value rather than restoring this default:
                /// after constructing with "*.xml", calling ConfigSettingsChanged with "" still
                /// watches *.xml.
                /// </summary>
                private string _dirFilter = "*.*";
                
               private System.IO.FileInfo _currentFile;
				public System.IO.FileInfo CurrentFile
				{
						get
						{
								// Returns null before any file has arrived, and again once the
								// last reported file no longer exists on disk, for example after a
								// consumer has moved it.
								if ((_currentFile != null) && (System.IO.File.Exists(_currentFile.FullName)))
								{
										return _currentFile;
								}
								else
										return null;
						}

						set { _currentFile = value; }
				}

				/// <summary>
				/// Runs the full initialization at once, so existing files are archived and
				/// watching starts before the constructor returns. A directory that cannot be
				/// created, or a file that cannot be moved, makes the constructor throw.
				/// </summary>
				public DirectoryWatcher(string directoryPathToWatch, string directoryPathForArchive, string dirFilter)
				{
						string msg = string.Format("{0}.{1} method called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
						_Logger.Info(msg);

						try
						{
								_pathtoWatch = directoryPathToWatch;
								_pathForArchive = directoryPathForArchive;
                                if (!string.IsNullOrEmpty(dirFilter)) { _dirFilter = dirFilter; }

                                // Events raised during construction reach no handler, because none
                                // can be attached yet; a failure here is logged and rethrown.
                                InitializeWatchedDirectory();

						}
						catch (Exception ex)
						{
								string msgEcp = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, ex.Source, ex.Message);
								_Logger.Error(msgEcp);
								RaiseDirectoryWatcherChanged(new DirectoryWatcherChangedEventArgs(DirectoryWatcherChangedEventArgs.Status.EXCEPTION, msgEcp));
								throw;
						}

				}

				/// <summary>
				/// The old watcher is unhooked from both handlers and disposed before a new one is
				/// built, so the old directory stops reporting and no handler is attached twice.
				/// Files already in the new watched directory are archived as part of this. Unlike
				/// the constructor, a failure here raises no EXCEPTION event and is only logged and
				/// rethrown.
				/// </summary>
				public void ConfigSettingsChanged(string directoryPathToWatch, string directoryPathForArchive, string dirFilter)
				{
						string msg = string.Format("{0}.{1} method called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
						_Logger.Info(msg);

						try
						{
								_pathtoWatch = directoryPathToWatch;
								_pathForArchive = directoryPathForArchive;
                                if (!string.IsNullOrEmpty(dirFilter)) { _dirFilter = dirFilter; }

								if (_dirWatcher != null)
								{
										_dirWatcher.Created -= new System.IO.FileSystemEventHandler(OnFileCreatedinWatchDirectory);
										_dirWatcher.Renamed -= new System.IO.RenamedEventHandler(OnFileCreatedinWatchDirectory);
										_dirWatcher.Dispose();
										_dirWatcher = null;
								}
								InitializeWatchedDirectory();

						}
						catch (Exception ex)
						{
								string msgEcp = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, ex.Source, ex.Message);
								_Logger.Error(msgEcp);
								throw;
						}
				}

				/// <summary>
				/// Order matters. Directories are created first so that GetFiles and the watcher's
				/// Path setter find them, since that setter rejects a missing directory. Existing
				/// files are archived before EnableRaisingEvents, so they produce
				/// EXISTINGFILESARCHIVED instead of FILECREATED.
				/// </summary>
				private void InitializeWatchedDirectory()
				{
						string msg = string.Format("{0}.{1} method called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
						_Logger.Info(msg);

						if (!System.IO.Directory.Exists(_pathtoWatch)) { System.IO.Directory.CreateDirectory(_pathtoWatch); }
						if (!System.IO.Directory.Exists(_pathForArchive)) { System.IO.Directory.CreateDirectory(_pathForArchive); }

						ManageExistingFiles();

						// The field is null here on both callers, so a new watcher is made each
						// time, and the subscriptions below never stack on one instance.
						if (_dirWatcher == null) { _dirWatcher = new System.IO.FileSystemWatcher(); }
						_dirWatcher.Path = _pathtoWatch;
                        _dirWatcher.Filter = _dirFilter;
                        _dirWatcher.Created += new System.IO.FileSystemEventHandler(OnFileCreatedinWatchDirectory);
                        _dirWatcher.Renamed += new System.IO.RenamedEventHandler(OnFileCreatedinWatchDirectory);
                        _dirWatcher.EnableRaisingEvents = true;

						msg = string.Format("Currently watching {0}", _pathtoWatch);
						_Logger.Info(msg);
						RaiseDirectoryWatcherChanged(new DirectoryWatcherChangedEventArgs(DirectoryWatcherChangedEventArgs.Status.INITIALIZED, msg));
				}

				/// <summary>
				/// Moves every file in the watched directory and ignores _dirFilter, so files the
				/// watcher would never report are archived too; subdirectories stay in place.
				/// Example: with a.txt and b.log present and the filter *.txt, both files move, and
				/// the message reports 2 files.
				/// </summary>
				private void ManageExistingFiles()
				{
						try
						{
								if (System.IO.Directory.Exists(_pathtoWatch))
								{
										string[] arrFiles = System.IO.Directory.GetFiles(_pathtoWatch);
										if (arrFiles != null)
										{
												if (arrFiles.Length > 0)
												{
														System.IO.FileInfo lFileInfo;
														foreach (string file in arrFiles)
														{
																lFileInfo = new System.IO.FileInfo(file);

																string destFilename = System.IO.Path.Combine(_pathForArchive, lFileInfo.Name);
																//cannot overwrite with move, delete if found
																if (System.IO.File.Exists(destFilename))
																{
																		System.IO.File.Delete(destFilename);
																}
																// The file keeps its name, so a file of the same
																// name archived earlier has just been deleted and is
																// replaced for good.
																System.IO.File.Move(file, System.IO.Path.Combine(_pathForArchive, lFileInfo.Name));
														}
														string msg = string.Format("There were {0} files in {1}, archived to {2}.", arrFiles.Length, _pathtoWatch, _pathForArchive);
														_Logger.Info(msg);

														// Raised only when at least one file was moved, so
														// an empty directory produces no event.
														RaiseDirectoryWatcherChanged(new DirectoryWatcherChangedEventArgs(DirectoryWatcherChangedEventArgs.Status.EXISTINGFILESARCHIVED, msg));
												}
										}
								}
						}
						catch (Exception ex)
						{
								string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, ex.Source, ex.Message);
								_Logger.Error(msg);
								throw;
						}
				}

				/// <summary>
				/// Stores the new file before raising the event, so a handler reading CurrentFile
				/// sees this file; the next arrival overwrites it. Any exception, including one
				/// thrown by a subscriber, is logged and swallowed so that it does not escape into
				/// the watcher's callback thread.
				/// </summary>
				private void OnFileCreatedinWatchDirectory(Object source, System.IO.FileSystemEventArgs e)
				{
						try
						{
								_currentFile = new System.IO.FileInfo(e.FullPath);

								string msg = string.Format("File {0}, arrived at {1}", _currentFile.Name, _currentFile.CreationTime);
								_Logger.Info(msg);

								RaiseDirectoryWatcherChanged(new DirectoryWatcherChangedEventArgs(DirectoryWatcherChangedEventArgs.Status.FILECREATED, msg));
						}
						catch (Exception ex)
						{
								string msgEcp = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, ex.Source, ex.Message);
								_Logger.Error(msgEcp);
						}
				}
        /// <summary>
        /// Handles a rename in the watched directory the same way as a creation, so the file is
        /// reported as FILECREATED under its new path, e.FullPath.
        /// </summary>
        private void OnFileCreatedinWatchDirectory(Object source, System.IO.RenamedEventArgs e)
        {
            try
            {
                _currentFile = new System.IO.FileInfo(e.FullPath);

                string msg = string.Format("File {0}, arrived at {1}", _currentFile.Name, _currentFile.CreationTime);
                _Logger.Info(msg);

                RaiseDirectoryWatcherChanged(new DirectoryWatcherChangedEventArgs(DirectoryWatcherChangedEventArgs.Status.FILECREATED, msg));
            }
            catch (Exception ex)
            {
                string msgEcp = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(msgEcp);
            }
        }

        /// <summary>
        /// Stops watching; a new watcher is needed to watch again.
        /// </summary>
        public void Stop()
        {
            // Clearing the field lets a later ConfigSettingsChanged skip the unsubscription and
            // build a fresh watcher through InitializeWatchedDirectory.
            if (_dirWatcher != null)
            {
                _dirWatcher.Dispose();
                _dirWatcher = null;
            }
        }

        /// <summary>
        /// The null check skips the call when nobody has subscribed, and the sender passed is this
        /// watcher. Being protected, it can also be called from derived classes.
        /// </summary>
        protected void RaiseDirectoryWatcherChanged(DirectoryWatcherChangedEventArgs args)
        {
            if (this.DirectoryWatcherChanged != null)
                this.DirectoryWatcherChanged(this, args);
        }

  }
}
