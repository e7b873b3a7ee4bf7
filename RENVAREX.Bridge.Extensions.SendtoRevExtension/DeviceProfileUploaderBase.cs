using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// The files of one device profile's folder that pass its filter rules, as EncounterFileItems,
    /// and what is done on each item's own requests: an upload request sends the file to the
    /// item's encounter through the device service, a delete request deletes or archives it, and a
    /// finished item leaves the list. It opens no window; DeviceProfileUploader adds the windows.
    /// </summary>
    public class DeviceProfileUploaderBase
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(DeviceProfileUploaderBase).Name);

        private SharedConfigSettings _sharedConfigSettings;
        private DeviceConfigProfile _deviceProfile;
        private ObservableCollection<UploadableItemBase> _uploadableItems = new ObservableCollection<UploadableItemBase>();

        public SharedConfigSettings SharedConfigSettings
        {
            get { return _sharedConfigSettings; }
        }

        public ObservableCollection<UploadableItemBase> UploadableItems
        {
            get { return _uploadableItems; }
        }

        public DeviceProfileUploaderBase(SharedConfigSettings sharedConfigSettings, DeviceConfigProfile deviceProfile)
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            _sharedConfigSettings = sharedConfigSettings;
            _deviceProfile = deviceProfile;
            PopulateUploadableItems();
        }

        /// <summary>
        /// Lists the top level of the profile's folder; each file that passes the filter rules
        /// becomes an item ready for upload.
        /// </summary>
        private void PopulateUploadableItems()
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            if (!Directory.Exists(_deviceProfile.FolderPath))
            {
                message = string.Format("The folder {0} of the profile named {1} does not exist.", _deviceProfile.FolderPath, _deviceProfile.Name);
                _Logger.Warn(message);
                return;
            }

            foreach (FileInfo fileInfo in new DirectoryInfo(_deviceProfile.FolderPath).GetFiles())
            {
                if (PassesFilterRules(fileInfo))
                {
                    EncounterFileItem item = new EncounterFileItem(fileInfo, _deviceProfile);
                    item.ItemType = UploadableItemTypes.FILE;
                    item.CurrentStatus = UploadableStatuses.METADATACOMPLETE;
                    item.ActionRequestedEvent += Item_ActionRequestedEvent;
                    _uploadableItems.Add(item);
                }
            }
        }

        /// <summary>
        /// As for the watched folders: with no rules every file is taken, otherwise the file must
        /// match a rule that uploads by file type.
        /// </summary>
        private bool PassesFilterRules(FileInfo fileInfo)
        {
            if (_deviceProfile.FilterRules == null || _deviceProfile.FilterRules.Count == 0)
            {
                return true;
            }

            foreach (FilterRuleBase filter in _deviceProfile.FilterRules)
            {
                if (filter.FilterType == FilterActionType.UPLOAD
                    && filter.MatchType == MatchType.FILETYPE
                    && filter.FilterMatch.IsMatch(fileInfo))
                {
                    return true;
                }
            }
            return false;
        }

        private void Item_ActionRequestedEvent(object sender, ActionRequestedEventArgs args)
        {
            string message = string.Format("Method {0}.{1} called for {2}.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, args.Action);
            _Logger.Info(message);

            OnItemActionRequested((EncounterFileItem)args.UploadableItem, args);
        }

        protected virtual void OnItemActionRequested(EncounterFileItem item, ActionRequestedEventArgs args)
        {
            switch (args.Action)
            {
                case ActionRequestedEventArgs.eAction.UPLOAD:
                    UploadItem(item);
                    break;
                case ActionRequestedEventArgs.eAction.CLOSEDETAILSDELETE:
                    UploadedFileHandler.DeleteOrArchive(item, args.ForceAction);
                    break;
                case ActionRequestedEventArgs.eAction.FINISHED:
                    item.ActionRequestedEvent -= Item_ActionRequestedEvent;
                    _uploadableItems.Remove(item);
                    break;
            }
        }

        /// <summary>
        /// The service call runs off the calling (UI) thread; the result is handled back on it. An
        /// uploaded file is then deleted or archived through CloseDetailsDelete, a failed one keeps
        /// its place in the list in the ERROR state with the reason in ValidationError.
        /// </summary>
        private void UploadItem(EncounterFileItem item)
        {
            string message = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            item.CurrentStatus = UploadableStatuses.UPLOADING;
            string username = _sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting.Username;

            Task<string> upload = Task.Run(() => DeviceServiceHelper.SaveEncounterFile(_sharedConfigSettings, _deviceProfile.DeviceId, item.Encounter.encounterId,
                item.FileInfo, Convert.ToInt32(_deviceProfile.WorkflowTest.MasterId), username, item.Filename, item.Note));

            upload.ContinueWith(antecedent =>
            {
                string result = antecedent.IsFaulted ? antecedent.Exception.GetBaseException().Message : antecedent.Result;
                if (result == DeviceServiceHelper.SUCCESS_RESPONSE)
                {
                    item.CurrentStatus = UploadableStatuses.UPLOADCOMPLETE;
                    item.ValidationError = string.Empty;
                    item.CloseDetailsDelete(false);
                }
                else
                {
                    item.CurrentStatus = UploadableStatuses.ERROR;
                    item.ValidationError = string.Format("The file {0} was not uploaded: {1}", item.Filename, result);
                    _Logger.Error(item.ValidationError);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
