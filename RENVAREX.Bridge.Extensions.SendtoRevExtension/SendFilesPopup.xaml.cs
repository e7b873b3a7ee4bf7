/*
 * Shows one file waiting to be uploaded, next to today's in-progress encounters and the user's
 * profile, and lets the user attach the file to a chosen encounter or cancel. The encounter list
 * loads off the UI thread. A pool worker fetches it from the device service or a process-wide
 * memory cache and stores it in a field; the dispatcher then binds that field and appends the
 * outcome to the status text. Send and cancel are routed commands whose handlers raise
 * SendFilesEvent or CancelSendEvent with the same work item the window was given, and subscribers
 * decide whether to close the window.
 */
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.SendToRev;
using log4net;
using System;
using System.Reflection;
using System.Runtime.Caching;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Interaction logic for SendFilesPopup.xaml
    /// </summary>
    public partial class SendFilesPopup : Window
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(DisplayConfigHelper).Name);
        private SharedConfigSettings _sharedConfigSettings;
        private ConfigSettings _extConfigSettings;
        private AppExtRuntimeContext _runtimeContext;
        private FileWorkFlowItem _fileWorkFlowItem;
        private encounterBasic[] _todaysEncounters;
        /// <summary>
        /// MemoryCache.Default is a single instance for the whole process, so the encounter list
        /// cached under the key used in GetPatientEncounters is shared by every popup rather than
        /// held per window.
        /// </summary>
        private ObjectCache _memoryCache = MemoryCache.Default;

        public SendFilesPopup(SharedConfigSettings sharedConfigSettings,
                              ConfigSettings extensionConfigSettings,
                              AppExtRuntimeContext runtimeContext,
                              FileWorkFlowItem fileWFItem)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            _sharedConfigSettings = sharedConfigSettings;
            _extConfigSettings = extensionConfigSettings;
            _runtimeContext = runtimeContext;
            _fileWorkFlowItem = fileWFItem;

            // InitializeComponent creates the named controls (ucPatients, tbStatusText and the
            // others), so it has to run before the subscription and the Populate calls that use
            // them.
            InitializeComponent();
            ucPatients.RefreshRequestedEvent += PatientsRefreshRequested;

            // The load is only started here; the constructor returns before it finishes, so the
            // patient list has no data until the worker's result is posted back to the UI thread.
            PopulatePatientsUserControl(true);
            PopulateFilesUserControl();
            PopulateUserDeviceProfile();
        }

        /// <summary>
        /// Raised by the patients control when the user asks for a reload; passing true always
        /// bypasses the cache.
        /// </summary>
        private void PatientsRefreshRequested(UserControl sender, EventArgs e)
        {
            PopulatePatientsUserControl(true);
        }

        private void PopulatePatientsUserControl(bool refresh)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Setting rather than appending clears earlier outcomes; the worker's result is then
            // appended, giving for example "Refreshing today's encounters.\nToday's encounters
            // refreshed.\n".
            tbStatusText.Text = "Refreshing today's encounters.\n";
            // The boolean travels boxed as the WaitCallback state and is turned back into a bool
            // with Convert.ToBoolean in the worker.
            ThreadPool.QueueUserWorkItem(new WaitCallback(PopulatePatientsWorker), refresh);
        }

        private void PopulatePatientsWorker(object state)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            bool refresh = Convert.ToBoolean(state);
            try
            {
                // The field is written here on the pool thread and read later on the UI thread. If
                // the fetch throws, the assignment never happens, so the field keeps its previous
                // list and the error path rebinds that older list.
                _todaysEncounters = GetPatientEncounters(refresh);
                // BeginInvoke queues the update and returns at once; controls may only be touched
                // on the dispatcher's thread, which is why the binding is not done here.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(UpdatePatientsOnUIThread), "Today's encounters refreshed.\n");
            }
            catch (Exception ex)
            {
                // An exception left on this pool thread would end the program, so a failed load
                // is logged and shown in the status instead.
                _Logger.Error(ex);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(UpdatePatientsOnUIThread), string.Format("Unable to refresh today's encounters: {0}\n", ex.Message));
            }
        }

        /// <summary>
        /// Runs on the UI thread for both success and failure. A null list returned by the service
        /// is bound as it is, which leaves the patient list with nothing to show.
        /// </summary>
        private void UpdatePatientsOnUIThread(String data)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            //Populate the patients in the list view.
            ucPatients.DataContext = _todaysEncounters;
            tbStatusText.Text += data;
        }

        private void PopulateFilesUserControl()
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            //Populate the file fileWFItem
            ucFileWorkFlowItem.DataContext = _fileWorkFlowItem;
            ucFileWorkFlowItem.FileWorkFlowItem = _fileWorkFlowItem;
        }

        private void PopulateUserDeviceProfile()
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Binds the profile carried by the work item itself, not one looked up in the config
            // settings passed to the constructor.
            ucReadOnlyProfile.DataContext = _fileWorkFlowItem.UserConfigProfile;
        }

        /*
         * SendFiles and CancelSendFiles event handlers.
         */
        public delegate void SendFilesDelegate(object sender, SendFilesEventArgs args);

        public delegate void CancelSendDelegate(object sender, SendFilesEventArgs args);
        public event SendFilesDelegate SendFilesEvent;
        public event CancelSendDelegate CancelSendEvent;

        private void SendFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // The cast and member access assume a selection exists; SendFiles_CanExecute keeps the
            // command disabled while SelectedItem is null, so this handler is not reached without
            // one.
            encounterBasic selectedEncounter = (encounterBasic)ucPatients.lvPatients.SelectedItem;
            // The chosen id is written into the shared work item before the event is raised.
            // Subscribers read it from that same object and treat a positive id as a completed
            // choice.
            _fileWorkFlowItem.EncounterId = selectedEncounter.encounterId;
            OnSendFiles(new SendFilesEventArgs(_fileWorkFlowItem));
        }

        private void SendFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ucPatients.lvPatients.SelectedItem != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void CancelSendFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a Yes answer raises CancelSendEvent; No leaves the window open with nothing
            // changed. The window is not closed here, because subscribers do that.
            if (System.Windows.MessageBox.Show("Are you sure you want to cancel sending this file to IxbeRio?", "Confirm Cancel",
                                     System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
                                     .Equals(System.Windows.MessageBoxResult.Yes))
            {
                OnCancelSend(new SendFilesEventArgs(_fileWorkFlowItem));
            }
        }

        private void CancelSendFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel stays available at all times, even while the encounter list is still loading.
            e.CanExecute = true;
        }

        private void OnSendFiles(SendFilesEventArgs args)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // Copying the event to a local means a handler removed on another thread between the
            // null check and the call cannot leave a null delegate to invoke.
            SendFilesDelegate sendHandler = SendFilesEvent;
            if (sendHandler != null)
            {
                sendHandler(this, args);
            }
        }

        private void OnCancelSend(SendFilesEventArgs args)
        {
            String message = String.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);
            // Same local-copy pattern as OnSendFiles.
            CancelSendDelegate cancelHandler = CancelSendEvent;
            if (cancelHandler != null)
            {
                cancelHandler(this, args);
            }
        }

        /// <summary>
        /// With refresh true, or with nothing cached under "EncountersBasic", it calls the device
        /// service and caches a non-null result with a one-hour sliding expiration, so each access
        /// within the hour pushes expiry out another hour; a null result is returned but not
        /// cached. With refresh false and an entry present, the cached array is returned without a
        /// service call. Both callers in this class pass true.
        /// </summary>
        private encounterBasic[] GetPatientEncounters(bool refresh)
        {
            // Default is to always refresh the encounters from the server
            encounterBasic[] encounterBasics;
            CacheItem patientEncountersItem = _memoryCache.GetCacheItem("EncountersBasic");
            if (refresh || patientEncountersItem == null)
            {
                encounterBasics = DeviceServiceHelper.SearchTodaysInProgressEncounter(_sharedConfigSettings);
                if (encounterBasics != null)
                {
                    CacheItemPolicy policy =
                        new CacheItemPolicy { SlidingExpiration = TimeSpan.FromHours(1) };
                    patientEncountersItem = new CacheItem("EncountersBasic", encounterBasics);
                    _memoryCache.Set(patientEncountersItem, policy);
                }
            }
            else
            {
                encounterBasics = patientEncountersItem.Value as encounterBasic[];
            }

            return encounterBasics;
        }
    }
}
