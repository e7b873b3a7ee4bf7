/*
 * Window that uploads one workflow file's encounter to the device service and shows the outcome.
 * The constructor binds the file item and its profile to the UI and queues the upload on the
 * thread pool. The worker calls DeviceServiceHelper.SaveEncounterFile and passes the result back
 * through the dispatcher to either a success handler or an error handler. On success,
 * FileUploadedEvent is raised and the window closes after the configured delay. On failure, the
 * message is appended to the status text and a resend button appears that repeats the same path.
 * _result is written only on the UI thread, and it is what enables the close command.
 */
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.SendToRev;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    public partial class UploadingPopup : Window
    {
        public delegate void FileUploadedDelegate(object sender, SendFilesEventArgs args);
        /// <summary>
        /// The event is raised from the thread-pool worker, not the UI thread. Handlers that touch
        /// WPF objects must marshal through their own dispatcher.
        /// </summary>
        public event FileUploadedDelegate FileUploadedEvent;

        // log4net Logger
        static ILog _Logger = LogManager.GetLogger(typeof(UploadingPopup).Name);
        SharedConfigSettings _sharedConfigSettings;
        ConfigSettings _extConfigSettings;
        AppExtRuntimeContext _runtimeContext;
        /// <summary>
        /// Stays empty until the first attempt finishes. It then holds the latest success or error
        /// text, which CloseDialog_CanExecute checks.
        /// </summary>
        private string _result = string.Empty;
        private FileWorkFlowItem _fileWFItem = null;
        ConfigProfileBase _userProfile = null;
        private const string _successMsg = DeviceServiceHelper.SUCCESS_RESPONSE;

        public UploadingPopup(SharedConfigSettings sharedConfigSettings, ConfigSettings extensionConfigSettings, AppExtRuntimeContext runtimeContext, FileWorkFlowItem fileWFItem)
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            _sharedConfigSettings = sharedConfigSettings;
            _extConfigSettings = extensionConfigSettings;
            _runtimeContext = runtimeContext;
            _fileWFItem = fileWFItem;

            // Initialize the UI elements
            InitializeComponent();

            // Configure the resend button
            this.btnResend.Visibility = Visibility.Collapsed;

            // The device id and master test id text blocks are bound to the file's profile, while
            // the rest of the uploading control is bound to the file item itself in
            // PopulateUploadingFileControl.
            _userProfile = _fileWFItem.UserConfigProfile;
            this.ucUploadingFile.tbDeviceId.DataContext = _userProfile;
            this.ucUploadingFile.tbMasterTestId.DataContext = _userProfile;

            // Prepare the UploadingFile control to match the file to be uploaded
            PopulateUploadingFileControl();

            // Start save encounter file process
            SaveEncounterFile();

            // All set to start reading
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Save encounter file to the IxbeRio.  This will update the UI to give feedback as the process progresses.
        /// </summary>
        private void SaveEncounterFile()
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Assigning rather than appending clears the lines left by an earlier attempt when
            // resending. Any error style stays until a success sets another one.
            this.tbStatusText.Text = "Uploading to IxbeRio...\n";

            this.Cursor = Cursors.Wait;
            // The service call runs on a pool thread so the window keeps responding. Results come
            // back only through Dispatcher.BeginInvoke.
            ThreadPool.QueueUserWorkItem(new WaitCallback(SaveEncounterFileWorker));
        }

        private void SaveEncounterFileWorker(object state)
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            try
            {
                // The helper builds a fresh client per attempt, so a resend after a faulted channel
                // starts clean.
                UserServiceSetting deviceServiceSetting = _sharedConfigSettings.UserServiceSettingsManager.SelectedDeviceServiceSetting;
                // The cast assumes the work item's profile is a DeviceConfigProfile; any other
                // type throws here and is shown as an error. The master id is converted to int
                // before the call, so a value that cannot convert is also shown as an error.
                DeviceConfigProfile configProfile = (DeviceConfigProfile)_userProfile;
                string result = DeviceServiceHelper.SaveEncounterFile(_sharedConfigSettings, configProfile.DeviceId, _fileWFItem.EncounterId, new FileInfo(_fileWFItem.FullFilename), Convert.ToInt32(configProfile.WorkflowTest.MasterId), deviceServiceSetting.Username);
                // The helper reports a failure as its result rather than throwing, so only the
                // success text counts as uploaded; listeners hear of it before the popup updates.
                if (result == _successMsg)
                {
                    OnFileUploaded(new SendFilesEventArgs(_fileWFItem));
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(UpdatePopupOnUIThread), result);
                }
                else
                {
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(UpdatePopupFromException), result);
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Source {0}-Message {1}", ex.Source, ex.Message);
                _Logger.Error(errorMessage);
                // Only the exception message is shown in the window; the source and message are
                // also written to the log.
                base.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(UpdatePopupFromException), string.Format("{0}", ex.Message));
            }
        }

        private void UpdatePopupFromException(string data)
        {
            // Setting _result to a non-empty message enables the close command. An empty message
            // leaves it disabled unless an earlier attempt already set a value.
            _result = data;
            Style errorStyle = this.FindResource("TextBlockErrorStyle") as Style;
            if (errorStyle != null)
            {
                this.tbStatusText.Style = errorStyle;
            }
            this.Cursor = Cursors.Arrow;
            // Each failure appends one Error line, so repeated failed attempts accumulate in the
            // status text until the next resend clears it.
            this.tbStatusText.Text += string.Format("Error: {0}\n", _result);
            this.btnResend.Visibility = Visibility.Visible;
        }

        private void UpdatePopupOnUIThread(string data)
        {
            _result = data;
            Style successStyle = this.FindResource("TextBlockSuccessStyle") as Style;
            if (successStyle != null)
            {
                this.tbStatusText.Style = successStyle;
            }
            this.Cursor = Cursors.Arrow;
            this.tbStatusText.Text += string.Format("Upload File result: {0}\n", _result);
            // Exact, case-sensitive comparison with the success text. The popup closes after the
            // configured delay, so the result can be read; the UI thread is not held meanwhile.
            if(_result == _successMsg)
            {
                // ClosePopupDelay is read as milliseconds; for example, a value of 2000 closes the
                // window two seconds after success. The timer is stopped inside its own Tick
                // handler, so Close runs once.
                DispatcherTimer closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(_extConfigSettings.ClosePopupDelay) };
                closeTimer.Tick += (sender, e) =>
                {
                    closeTimer.Stop();
                    this.Close();
                };
                closeTimer.Start();
            }
        }


        private void PopulateUploadingFileControl()
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            ucUploadingFile.DataContext = _fileWFItem;
        }

        private void OnFileUploaded(SendFilesEventArgs args)
        {
            string message = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(message);

            FileUploadedEvent?.Invoke(this, args);
        }


        private void CloseDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Leaving e.CanExecute at its default keeps the close command disabled during the
            // first attempt. During a resend, the previous error text is still in _result, so
            // close stays enabled.
            if (!string.IsNullOrEmpty(_result))
            {
                e.CanExecute = true;
            }
        }

        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void btnResend_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the button before starting the attempt prevents a second upload from being
            // queued from this button while one is running. The button appears again only through
            // the error handler.
            this.btnResend.Visibility = Visibility.Collapsed;

            // Start save encounter file process, again
            SaveEncounterFile();

            // All set to start reading
            this.Cursor = Cursors.Arrow;
        }
    }
}
