/*
 * Turns token files dropped into a watched folder into runs of the installed token extensions.
 * Initialize checks the folder and bridge settings, picks the extensions whose base class name
 * matches the TokenAppExtBase setting and creates the DirectoryWatcher; Execute and Cleanup act
 * only when that watcher exists. Each created file is read and its token looked up through
 * BridgeServiceHelper.SearchToken. Every chosen extension then runs in a new instance, and the
 * file is moved to the archive folder whether or not this succeeded. Steps and failures are
 * reported through OnStatusChanged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.ActionManager
{
    /// <summary>
    /// Watches the token folder. Each new token file holds a token of the bridge service; the
    /// manager asks the service for the token's patient and encounter, runs every installed token
    /// extension for them and moves the file to the archive folder.
    /// </summary>
    public class TokenActionManager : ActionManagerBase
    {
        #region variables / properties
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(TokenActionManager).Name);

        /// <summary>
        /// Null until Initialize succeeds and again after Cleanup; Execute and Cleanup test it to
        /// know whether watching is active.
        /// </summary>
        private DirectoryWatcher _directoryWatcher;
        /// <summary>
        /// Filled once in Initialize; when it is empty, files are still read, looked up and
        /// archived, only with no extension run.
        /// </summary>
        private List<AppExtInfoType> _tokenAppExtensions = new List<AppExtInfoType>();
        #endregion

        #region constructors
        public TokenActionManager(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext runtimeContext)
            : base(sharedConfigSettings, runtimeContext)
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);
        }
        #endregion

        #region ActionManagerBase
        public override void Initialize()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            try
            {
                // Any missing folder or bridge service setting disables the manager: the return
                // leaves the watcher null, so Execute reports nothing and Cleanup does nothing.
                if (string.IsNullOrEmpty(SharedConfigSettings.WatchedTokenDirectory) || string.IsNullOrEmpty(SharedConfigSettings.ArchiveTokenDirectory)
                    || SharedConfigSettings.UserServiceSettingsManager == null || SharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting == null)
                {
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.Disabled, "Token files are not watched: the token folders or the bridge service setting are missing.");
                    return;
                }

                // The comparison is exact and case-sensitive, so an entry whose
                // AppExtBaseClassName differs only in case from the TokenAppExtBase setting is not
                // picked.
                _tokenAppExtensions = new AppExtInfo().GetInstalledExtensionsInfo(SharedConfigSettings.AppExtSearchPattern).Values
                    .Where(p => p.AppExtBaseClassName == SharedConfigSettings.TokenAppExtBase).ToList();

                _directoryWatcher = new DirectoryWatcher(SharedConfigSettings.WatchedTokenDirectory, SharedConfigSettings.ArchiveTokenDirectory, SharedConfigSettings.FilterTokenFiles);
                _directoryWatcher.DirectoryWatcherChanged += DirectoryWatcher_DirectoryWatcherChanged;

                OnStatusChanged(ActionManagerStatusEventArgs.Status.Ready, string.Format("Token files in {0} are handed to {1} token extension(s).", SharedConfigSettings.WatchedTokenDirectory, _tokenAppExtensions.Count));
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
        }

        /// <summary>
        /// The watcher already runs; the tokens are handled as their files arrive.
        /// </summary>
        public override void Execute()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            if (_directoryWatcher != null)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Running, string.Format("Listening for token files in {0}.", SharedConfigSettings.WatchedTokenDirectory));
            }
        }

        /// <summary>
        /// A second call, or a call after a disabled Initialize, finds no watcher and reports
        /// nothing.
        /// </summary>
        public override void Cleanup()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            if (_directoryWatcher != null)
            {
                // The handler is removed before Stop, so no file event raised after this point
                // reaches ProcessTokenFile.
                _directoryWatcher.DirectoryWatcherChanged -= DirectoryWatcher_DirectoryWatcherChanged;
                _directoryWatcher.Stop();
                _directoryWatcher = null;
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Complete, "Token files are no longer watched.");
            }
        }
        #endregion

        #region token workflow
        /// <summary>
        /// Runs on the watcher's thread, one file after the other.
        /// </summary>
        private void DirectoryWatcher_DirectoryWatcherChanged(object sender, DirectoryWatcherChangedEventArgs e)
        {
            try
            {
                // Every watcher event, not only created files, is passed on as Listening with the
                // watcher's own status and message.
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Listening, string.Format("{0}: {1}", e.CurrentStatus, e.Message));

                // Only a created file that the watcher exposes as CurrentFile is processed; other
                // statuses end at the report above.
                if (e.CurrentStatus == DirectoryWatcherChangedEventArgs.Status.FILECREATED && ((DirectoryWatcher)sender).CurrentFile != null)
                {
                    ProcessTokenFile(((DirectoryWatcher)sender).CurrentFile);
                }
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
        }

        private void ProcessTokenFile(FileInfo tokenFile)
        {
            // Set only after the lookup and the extension loop finish. An exception from a single
            // extension is caught in RunTokenAppExtension and does not keep it false, so false
            // means the token read, the lookup or its logging failed.
            bool processed = false;
            try
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Begin, string.Format("Processing the token file {0}.", tokenFile.Name));

                string token = ReadToken(tokenFile);
                searchTokenResponse tokenResponse = BridgeServiceHelper.SearchToken(SharedConfigSettings, token);
                _Logger.Info(string.Format("The token {0} is for patient {1}, encounter {2}.", token, tokenResponse.patientId, tokenResponse.encounterId));

                foreach (AppExtInfoType appExtInfo in _tokenAppExtensions)
                {
                    RunTokenAppExtension(appExtInfo, tokenResponse);
                }
                processed = true;
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }

            // The file is archived even when processing failed, so it leaves the watched folder
            // either way.
            string archiveFilename = Path.Combine(SharedConfigSettings.ArchiveTokenDirectory, tokenFile.Name);
            // File.Move throws when the target exists, so an archived file of the same name is
            // deleted first and the newer one replaces it.
            if (File.Exists(archiveFilename))
            {
                File.Delete(archiveFilename);
            }
            // A failure to move is not caught here; it reaches the event handler's catch and is
            // reported as InError.
            File.Move(tokenFile.FullName, archiveFilename);

            // Complete is reported only for a successful run; a failed one has already reported
            // InError.
            if (processed)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.Complete, string.Format("The token file {0} was processed and archived.", tokenFile.Name));
            }
        }

        /// <summary>
        /// The watcher reports a file as soon as it is created, while its writer may still hold it
        /// or not have written it yet: the token is read once the file opens and holds text, for
        /// ten seconds at the most.
        /// </summary>
        private static string ReadToken(FileInfo tokenFile)
        {
            // Up to 20 attempts with 500 ms between them, about 9.5 seconds of waiting in total.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    string token = File.ReadAllText(tokenFile.FullName).Trim();
                    // On the 20th attempt the text is returned even when empty, so an empty file
                    // yields an empty token for SearchToken.
                    if (token.Length > 0 || attempt == 20)
                    {
                        return token;
                    }
                }
                catch (IOException) when (attempt < 20)
                {
                }
                // Reached after an empty read or a caught IOException. On the 20th attempt an
                // IOException is not caught and propagates to ProcessTokenFile. Other exceptions,
                // such as UnauthorizedAccessException, end the loop at once.
                Thread.Sleep(500);
            }
        }

        private void RunTokenAppExtension(AppExtInfoType appExtInfo, searchTokenResponse tokenResponse)
        {
            // Declared outside the try so the finally can detach from whatever instance was
            // created.
            TokenAppExtensionBase appExtension = null;
            try
            {
                appExtension = AppExtensionFactory.CreateTokenAppExtension(appExtInfo.AssemblyName, appExtInfo.AppExtClassName);
                appExtension.ExtensionStatusChanged += AppExtension_ExtensionStatusChanged;

                // CanExecute is asked only of configured extensions, with the token's search
                // response and the manager's runtime context.
                if (!appExtension.IsConfigured())
                {
                    // An installed extension the practice has not configured is not in use.
                    _Logger.Info(string.Format("The token extension {0} is not configured.", appExtInfo.TitleName));
                }
                else if (!appExtension.CanExecute(SharedConfigSettings, tokenResponse, RuntimeContext))
                {
                    OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, string.Format("The token extension {0} can not execute.", appExtInfo.TitleName));
                }
                else
                {
                    // The three steps run in this order on the caller's thread. The first one to
                    // throw ends the run and is reported as InError, and the next extension in the
                    // list still runs.
                    appExtension.Initialize();
                    appExtension.Execute();
                    appExtension.Cleanup();
                }
            }
            catch (Exception ex)
            {
                OnStatusChanged(ActionManagerStatusEventArgs.Status.InError, ExceptionMessage(MethodBase.GetCurrentMethod(), ex));
            }
            finally
            {
                // Detaching ends this instance's link to the manager, so anything it raises later
                // is no longer reported here.
                if (appExtension != null)
                {
                    appExtension.ExtensionStatusChanged -= AppExtension_ExtensionStatusChanged;
                }
            }
        }
        #endregion
    }
}
