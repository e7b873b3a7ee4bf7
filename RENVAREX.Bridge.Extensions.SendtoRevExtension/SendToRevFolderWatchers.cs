/*
 * Moves each file found by the profile folder watchers through three queue stages, with the user
 * stepping in between them. Stage changes happen in the handlers for each queue's
 * ItemStatusChangedEvent. Popups are created on the application dispatcher's thread, and their
 * Send, Cancel and FileUploaded events feed the next stage's controller. Each file is one shared
 * FileWorkFlowItem whose CurrentStatus and EncounterId are updated as it moves on, and outcomes
 * are reported to the host through OnExtensionStatusChanged.
 */
using System;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.SendToRev;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared;
using System.Threading.Tasks;
using System.Reflection;
using log4net;
using System.Windows;
using System.Windows.Threading;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Extension host lifecycle: CanExecute validates settings, Initialize builds three queues and
    /// their controllers and starts a consumer for each, and Cleanup stops them. Files with no
    /// encounter go through SendFilesPopup before reaching the second queue; uploaded files reach
    /// the third, which deletes or archives them as their profile says.
    /// </summary>
    public class SendToRevFolderWatchers : LocalAppExtensionBase
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(SendToRevFolderWatchers).Name);

        /// <summary>
        /// Created in the constructor and passed to the DisplayManager, the config dialog and every
        /// popup; the property setter can replace it afterwards.
        /// </summary>
        private ConfigSettings _extConfigSettings = null;

        /// <summary>
        /// Holds the last CanExecute result; CanExecute assigns it on every path before returning
        /// it.
        /// </summary>
        private bool _canExecute;

        private FolderWatchers _folderWatchers = null;
        private DisplayManager _displayManager = null;
        /// <summary>
        /// One queue per stage: pre-process for newly found files, process for files with a chosen
        /// encounter, post-process for uploaded files. Each queue gets its own controller for
        /// adding items and a consumer task started in Initialize, and all of them stay null when
        /// there are no profiles.
        /// </summary>
        private SendToRevQueue _preProcessQueue = null;
        private SendToRevQueue _processQueue = null;
        private SendToRevQueue _postProcessQueue = null;
        private SendToRevController _preProcessController = null;
        private SendToRevController _processController = null;
        private SendToRevController _postProcessorController = null;
        private Task _preProcessConsumerTask;
        private Task _processConsumerTask;
        private Task _postProcessConsumerTask;

        public ConfigSettings ExtensionConfigSettings
        {
            get
            {
                return _extConfigSettings;
            }
            set
            {
                _extConfigSettings = value;
            }
        }

        public SendToRevFolderWatchers(SharedConfigSettings sharedSettings, AppExtRuntimeContext extContext)
                                      :base(sharedSettings, extContext)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // IsConfigured, CanExecute and Initialize all read this instance unless the property
            // setter replaces it.
            _extConfigSettings = new ConfigSettings();
            // Tracks the send popups: they are added in DisplaySendFilesPopupWorker and removed
            // just before the Send or Cancel handler closes them.
            _displayManager = new DisplayManager(this.SharedConfigSettings, _extConfigSettings, this.ExtensionRuntimeContext);
        }

        public override bool IsConfigured()
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name,
                                        MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Relies entirely on the settings object's own validity flag; unlike CanExecute, it
            // checks neither the shared bridge settings nor the individual profiles.
            return _extConfigSettings.AreSettingsValid;
        }

        public override void Configure()
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            //Raise the event that the extension is being configured...
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Configure, message));

            // The helper is given the same settings instance that the rest of this class reads.
            DisplayConfigHelper configHelper = new DisplayConfigHelper(this.SharedConfigSettings, _extConfigSettings, ExtensionRuntimeContext);
            configHelper.DisplayConfigurationDialog();
       }

        public override bool CanExecute()
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            //Check that all of the configuration is set and valid in the ExtensionConfigSettings...
            if (_extConfigSettings == null || _extConfigSettings.UserConfigProfilesManager.ConfigProfiles == null || 
                _extConfigSettings.UserConfigProfilesManager.ConfigProfiles.Count == 0)
            {
                // With no profiles the message is non-empty, so the final block still marks the
                // extension as not runnable and raises an Error status, in addition to this Info
                // log.
                message = "No User Profiles to load and run, so File Upload Extension will not run.\n";
                _Logger.Info(message);
                _canExecute = false;
            }
            else
            {
                // From here on, an empty message means success. Each failed check appends a line,
                // so every problem is reported together instead of stopping at the first.
                message = string.Empty;
                //Check the Settings being used from the Shared Settings...must have the UserName, Password & LocationId for the bridge service...
                if (SharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting != null)
                {
                    if (string.IsNullOrEmpty(SharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.Username))
                        message += "The RevIntegrator for Imaging Setting called Username must be configured.\n";
                    if (String.IsNullOrEmpty(SharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.Password))
                        message += "The RevIntegrator for Imaging Setting called Password must be configured.\n";
                    if (String.IsNullOrEmpty(SharedConfigSettings.UserServiceSettingsManager.SelectedBridgeServiceSetting.LocationId))
                        message += "The RevIntegrator for Imaging Setting called LocationId must be configured.\n";
                }
                else
                {
                    // A missing bridge setting does not skip the profile loop below, so profile
                    // errors are added to the same message.
                    message += "File Uploading can NOT execute because the RevIntegrator for Imaging Settings must be configured. \n";
                }

                //Check that each profile set is valid...
                foreach (ConfigProfileBase profile in _extConfigSettings.UserConfigProfilesManager.ConfigProfiles)
                {
                    // Each invalid profile adds two lines, its name and its ValidationError. For
                    // example, a blank Password plus one invalid profile gives three lines, so
                    // CanExecute returns false and raises Error.
                    if (!profile.Validate())
                    {
                        message += "The Profile named " + profile.Name + " is invalid and must be updated. \n";
                        message += profile.ValidationError + " \n";
                    }
                }
            }

            //OK we passed all the checks, so CanExecute is true...otherwise report what is wrong and set that canExecute is false...
            if (String.IsNullOrEmpty(message))
            {
                _canExecute = true;
                message = "CanExecute this Extension.";
                _Logger.Info(message);
                //Raise the event...
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.CanExecute, message));
            }
            else
            {
                _canExecute = false;
                _Logger.Error(message);
                //Raise the event...
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
            }

            return _canExecute;
        }

        public override void Initialize()
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // With no profiles nothing is created and every field stays null, but the Initialize
            // status is still raised; Cleanup's null checks cover that case. The result of
            // CanExecute is not consulted here.
            if (_extConfigSettings.UserConfigProfilesManager.ConfigProfiles != null && _extConfigSettings.UserConfigProfilesManager.ConfigProfiles.Count > 0)
            {
                //Process the profiles to create the WatchItems to monitor...
                _preProcessQueue = new SendToRevQueue();
                // The handlers are attached before any consumer task starts, so no status change
                // raised while consuming is missed.
                _preProcessQueue.ItemStatusChangedEvent += PreProcessQueue_ItemStatusChangedEvent;
                _processQueue = new SendToRevQueue();
                _processQueue.ItemStatusChangedEvent += ProcessQueue_ItemStatusChangedEvent;
                _postProcessQueue = new SendToRevQueue();
                _postProcessQueue.ItemStatusChangedEvent += PostProcessQueue_ItemStatusChangedEvent;
                _preProcessController = new SendToRevController(_preProcessQueue);
                _processController = new SendToRevController(_processQueue);
                _postProcessorController = new SendToRevController(_postProcessQueue);
                // The watchers receive only the first controller, so every new file enters at the
                // pre-process stage; the later controllers are fed by the handlers in this class.
                _folderWatchers = new FolderWatchers(_extConfigSettings.UserConfigProfilesManager.ConfigProfiles, _preProcessController);
                // MonitorForWork is expected to block until CompleteAdding; Cleanup waits on these
                // tasks.
                _preProcessConsumerTask = Task.Run(() =>
                {
                    // Task.Run puts each consumer loop on a pool thread, so Initialize returns
                    // without waiting on them.
                    _preProcessQueue.MonitorForWork();
                });

                _processConsumerTask = Task.Run(() =>
                {
                    _processQueue.MonitorForWork();
                });

                _postProcessConsumerTask = Task.Run(() =>
                {
                    _postProcessQueue.MonitorForWork();
                });
            }

            message = "Queues, controllers and folder watchers are all initialized.";
            _Logger.Info(message);
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Initialize, message));
        }

        public override void Execute()
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Execute does no work itself, because processing already runs from the watchers and
            // consumers started in Initialize. The status kind it sends is Initialize, carrying
            // this message.
            message = "SendToRev Folder Watchers has been executed.";
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Initialize, message));
        }

        public override void Cleanup()
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            //Shutdown the SendToRevQueue...
            if (_preProcessQueue != null && _processQueue != null && _postProcessQueue!=null)
            {
                // Initialize's comment notes that MonitorForWork blocks until CompleteAdding, so
                // all three calls have to come before the wait below.
                _preProcessQueue.CompleteAdding();
                _processQueue.CompleteAdding();
                _postProcessQueue.CompleteAdding();
                message = "CompleteAdding method called for each queue.";
                _Logger.Info(message);
            }

            //Wait for the consumer tasks to finish...
            if (_preProcessConsumerTask != null && _processConsumerTask != null && _postProcessConsumerTask != null)
            {
                // WaitAll blocks the calling thread until all three consumers end. If any of them
                // faulted it throws an AggregateException, and the watchers below are then not
                // disposed.
                Task.WaitAll(new[] { _preProcessConsumerTask, _processConsumerTask, _postProcessConsumerTask });
                message = "All concurrent Tasks have completed.";
                _Logger.Info(message);
            }

            //Shutdown the file watchers...
            if (_folderWatchers != null)
            {
                message = "Disposing the FolderWatchers and all of the FileSystemWatchers therein.";
                _Logger.Info(message);
                _folderWatchers.Dispose();
            }
        }

        /// <summary>
        /// Handles status changes from the first queue and ignores anything that is not a
        /// FileWorkFlowItem. An EncounterId of 0 means no encounter has been chosen, so a
        /// SendFilesPopup is opened; the ItemAdded status is reported whatever the id.
        /// </summary>
        private void PreProcessQueue_ItemStatusChangedEvent(SendToRevQueue sender, WorkFlowItemEventArgs e)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            IWorkFlowItem wfItem = e.WorkFlowItem;

            //We have to check if the wfItem.EcounterId is 0...IF so we must ask the user how to proceed...
            if (wfItem is FileWorkFlowItem)
            {
                FileWorkFlowItem fileWFItem = (FileWorkFlowItem)wfItem;
                if (fileWFItem.EncounterId == 0)
                {
                    // This may run off the UI thread; DisplaySendFilesPopup marshals to the
                    // dispatcher, so the popup can appear after this handler has returned.
                    DisplaySendFilesPopup(fileWFItem);
                }

                message = string.Format("File WorkFlow Item created for file: {0}  and added to the first queue.", fileWFItem.FullFilename);
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ItemAdded, message));
            }
        }

        /// <summary>
        /// Handles Send from the popup. Only an item with a positive EncounterId moves to the second
        /// queue and has its window closed; it unsubscribes then, so each popup routes its item at
        /// most once and a Send that routed nothing can be made again. Exceptions are logged and
        /// reported as status, not rethrown.
        /// </summary>
        private void PreProcess_SendFilesEventHandler(object sender, SendFilesEventArgs args)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            IWorkFlowItem wfItem = args.FileWorkFlowItem;
            FileWorkFlowItem fileWFItem = args.FileWorkFlowItem;

            // The cast assumes the sender is the popup itself, as SendFilesPopup.OnSendFiles
            // passes this.
            SendFilesPopup spf = (SendFilesPopup)sender;

            try
            {
                //Determine if an encounter is selected...If so, route the item to the second queue and close the dialog...
                if (fileWFItem.EncounterId > 0)
                {
                    spf.SendFilesEvent -= PreProcess_SendFilesEventHandler;
                    // The status is set before the add, so the second queue receives the item
                    // already marked METADATACOMPLETE.
                    wfItem.CurrentStatus = WorkflowItemStatuses.METADATACOMPLETE;
                    _processController.AddWorkItemToQueue(wfItem);
                    // The window is taken out of the display manager, then closed; the cancel
                    // handler uses the same order.
                    _displayManager.RemoveWindowforDisplay(spf);
                    spf.Close();

                    message = string.Format("File WorkFlow Item metadata collected for file: {0} and added to the second queue.", fileWFItem.FullFilename);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ItemAdded, message));
                }
            }
            catch (Exception ex)
            {
                message = String.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(message);
                OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
            }
        }

        /// <summary>
        /// Handles a confirmed cancel. The item is marked CANCELLED and is never passed to
        /// the second queue.
        /// </summary>
        private void PreProcess_CancelSendFilesEventHandler(object sender, SendFilesEventArgs args)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            FileWorkFlowItem fileWFItem = args.FileWorkFlowItem;

            SendFilesPopup spf = (SendFilesPopup)sender;
            // Only the Cancel subscription is removed here, just before the window is closed.
            spf.CancelSendEvent -= PreProcess_CancelSendFilesEventHandler;

            fileWFItem.CurrentStatus = WorkflowItemStatuses.CANCELLED;
            _displayManager.RemoveWindowforDisplay(spf);
            spf.Close();
            message = String.Format("Uploading file: {0} was cancelled.", fileWFItem.FullFilename);
            _Logger.Info(message);
            // A cancel is reported as ItemCancelled, not as an Error.
            OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.ItemCancelled, message));
        }

        private void DisplaySendFilesPopup(FileWorkFlowItem fileWFItem)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            Dispatcher uiDispatcher = System.Windows.Application.Current.Dispatcher;
            // WPF windows must be created on the dispatcher's thread. On that thread the popup is
            // built at once. From any other thread it is queued with BeginInvoke at
            // ApplicationIdle, so it runs after higher-priority UI work such as input and
            // rendering, and this method returns first.
            if (uiDispatcher.CheckAccess())
            {
                DisplaySendFilesPopupWorker(fileWFItem);
            }
            else
            {
                uiDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (System.Action)(() =>
                {
                    DisplaySendFilesPopupWorker(fileWFItem);
                }));
            }
        }

        private void DisplaySendFilesPopupWorker(FileWorkFlowItem fileWFItem)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            SendFilesPopup spf = new SendFilesPopup(this.SharedConfigSettings, _extConfigSettings, this.ExtensionRuntimeContext, fileWFItem);
            // Both events are hooked before the window is handed to the display manager, so a Send
            // or Cancel cannot be raised with no handler attached.
            spf.SendFilesEvent += PreProcess_SendFilesEventHandler;
            spf.CancelSendEvent += PreProcess_CancelSendFilesEventHandler;
            _displayManager.AddOrShowWindowforDisplay(spf, () => spf);
        }

        /// <summary>
        /// Handles the second queue's status changes. Only file items with a positive EncounterId,
        /// as set through the Send handler, get an uploading popup; all others are left as they
        /// are.
        /// </summary>
        private void ProcessQueue_ItemStatusChangedEvent(SendToRevQueue sender, WorkFlowItemEventArgs e)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            IWorkFlowItem wfItem = e.WorkFlowItem;

            if (wfItem is FileWorkFlowItem)
            {
                FileWorkFlowItem fileWFItem = (FileWorkFlowItem)wfItem;
                if (fileWFItem.EncounterId > 0)
                {
                    DisplayUploadingPopup(fileWFItem);
                }
            }
        }

        private void DisplayUploadingPopup(FileWorkFlowItem fileWFItem)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            Dispatcher uiDispatcher = System.Windows.Application.Current.Dispatcher;
            // Same dispatcher marshaling as DisplaySendFilesPopup, applied to the uploading
            // window.
            if (uiDispatcher.CheckAccess())
            {
                DisplayUploadingPopupWorker(fileWFItem);
            }
            else
            {
                uiDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (System.Action)(() =>
                {
                    DisplayUploadingPopupWorker(fileWFItem);
                }));
            }
        }

        private void DisplayUploadingPopupWorker(FileWorkFlowItem fileWFItem)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // Topmost keeps the uploading window above the others. Unlike the send popup it is not
            // registered with the display manager, and Show returns without waiting for the
            // window.
            UploadingPopup uploadingPopup = new UploadingPopup(this.SharedConfigSettings, _extConfigSettings, this.ExtensionRuntimeContext, fileWFItem) { Topmost = true };
            // The handler is subscribed before Show, so the completion event has a handler from
            // the moment the window runs.
            uploadingPopup.FileUploadedEvent += UploadingPopup_FileUploadedEvent;
            uploadingPopup.Show();
        }

        /// <summary>
        /// Raised by the uploading popup, off the UI thread, once its file is uploaded: the file
        /// moves on to the third queue.
        /// </summary>
        private void UploadingPopup_FileUploadedEvent(object sender, SendFilesEventArgs args)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            IWorkFlowItem wfItem = args.FileWorkFlowItem;
            // The status is set before the add, so the third queue's handler receives the item
            // already marked POSTPROCESSNEEDED.
            wfItem.CurrentStatus = WorkflowItemStatuses.POSTPROCESSNEEDED;
            _postProcessorController.AddWorkItemToQueue(wfItem);
        }

        /// <summary>
        /// Raised by the third queue for each uploaded file: it is deleted or archived as its
        /// profile says, so it is not found and sent again at the next start.
        /// </summary>
        private void PostProcessQueue_ItemStatusChangedEvent(SendToRevQueue sender, WorkFlowItemEventArgs e)
        {
            String message = String.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // The as cast gives null for items that are not file items, and those are skipped
            // without any status.
            FileWorkFlowItem fileWFItem = e.WorkFlowItem as FileWorkFlowItem;
            if (fileWFItem != null)
            {
                try
                {
                    // The file's info and profile are wrapped as an EncounterFileItem, the form
                    // DeleteOrArchive takes, and its ValidationError text becomes the message of
                    // the EXECUTED status.
                    EncounterFileItem encounterFileItem = new EncounterFileItem(fileWFItem.FileInfo, fileWFItem.UserConfigProfile);
                    UploadedFileHandler.DeleteOrArchive(encounterFileItem, false);
                    // FINISHED is set only after DeleteOrArchive returns without throwing.
                    fileWFItem.CurrentStatus = WorkflowItemStatuses.FINISHED;
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.EXECUTED, encounterFileItem.ValidationError));
                }
                catch (Exception ex)
                {
                    // A failure marks the item ERROR and is logged and reported as an Error
                    // status; the exception is not rethrown from this handler.
                    fileWFItem.CurrentStatus = WorkflowItemStatuses.ERROR;
                    message = String.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                    _Logger.Error(message);
                    OnExtensionStatusChanged(new StatusChangedEventArgs(StatusChangedEventArgs.eStatus.Error, message));
                }
            }
        }
    } //End of the SendToRevFolderWatchers class...
} //End of Namespace HIT.Bridge.Extensions.SendtoRevExtension...
