/*
 * Shows a preview window for one EncounterFileItem and lets the user send, delete or close it. The
 * constructor stores the settings, context, file item and close callback, builds the XAML, then
 * picks a previewer. Images and DICOM files are embedded as base64 in HTML for the web view, and
 * other files are opened by path in the browser control. When the process runs elevated, both
 * previewers are disabled and none loads. Send, delete and close commands act on the file item,
 * and closing disposes both viewers and then calls the DisconnectWindow callback.
 */
using RENVAREX.Bridge.Extensions.SendtoRevExtension;
using RENVAREX.Bridge.Extensions.SendtoRevExtension.Properties;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.CommonFileTypes;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Caching;
using System.Security.Principal;
using System.Web;
using System.Windows;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Interaction logic for FilePreview.xaml
    /// </summary>
    public partial class FilePreview : Window
    {
        /* DECLARATIONS */
        #region Declarations

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DisplayConfigHelper).Name);

        /// <summary>
        /// Kept from the constructor arguments for the window's lifetime.
        /// </summary>
        private SharedConfigSettings _sharedConfigSettings;
        private ConfigSettings _extConfigSettings;
        private AppExtRuntimeContext _runtimeContext;
        private EncounterFileItem _fileItem;

        /// <summary>
        /// Signature used by CancelSendEvent and passed to OnRaiseEvent, which raises events with
        /// this window as sender.
        /// </summary>
        public delegate void SendFilesDelegate(object sender, SendFilesEventArgs args);
        /// <summary>
        /// Window_Closing calls this with this window and true; it is invoked without a null check,
        /// so the caller must supply one.
        /// </summary>
        public delegate void DisconnectWindowDelegate(Window window, bool IsClosing);
        public DisconnectWindowDelegate DisconnectWindow;

        #endregion

        /* EVENT DECLARATIONS */
        #region Events

        public event SendFilesDelegate CancelSendEvent;
        #endregion

        /* Create an object cache used by the controls*/
        private ObjectCache _memoryCache = MemoryCache.Default;


        /* CONSTRUCTOR */
        #region Constructor

        /// <summary>
        /// FilePreview constructor
        /// </summary>
        /// <param name="sharedConfigSettings">Shared configuration settings</param>
        /// <param name="extensionConfigSettings">Extension configuration settings</param>
        /// <param name="runtimeContext">Runtime context object</param>
        /// <param name="fileItem">The selected list view item (EncounterFileItem)</param>
        /// <param name="disconnectWindow">Delegate method to be triggered when the window closes</param>
        public FilePreview(SharedConfigSettings sharedConfigSettings,
            ConfigSettings extensionConfigSettings,
            AppExtRuntimeContext runtimeContext,
            EncounterFileItem fileItem,
            DisconnectWindowDelegate disconnectWindow)
        {
            // Logs the class and method names through reflection, as every method in this window
            // does.
            string message = String.Format("Class {0} Method {1} called.",
                MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Fields are set before InitializeComponent so later steps can read the file item once
            // the named controls exist.
            this._sharedConfigSettings = sharedConfigSettings;
            this._extConfigSettings = extensionConfigSettings;
            this._runtimeContext = runtimeContext;
            this._fileItem = fileItem;
            this.DisconnectWindow = disconnectWindow;

            InitializeComponent();

            // Both previewers are disabled here when elevated, and every branch below tests
            // IsEnabled, so an elevated run loads no preview and only shows the disabled-preview
            // text.
            if (IsElevated())
            {
                //This option will not use the WebView package for previewing supported files. When enabled message is displayed to user about the 
                //lack of support for previewing  

                wvFilePreview.IsEnabled = wbBrowser.IsEnabled = false;
                this.txbDisabledPreview.Visibility = Visibility.Visible;
            }
            else
            {
                wvFilePreview.IsEnabled = wbBrowser.IsEnabled = true;
                this.lbUnsupportedFileType.Visibility = Visibility.Visible;
            }

            // Runs after InitializeComponent because it uses the named user control.
            PopulateFilesUserControl();
            PopulateUserDeviceProfile();

            var fileFullpath = this._fileItem.FullFilename;
            // The MIME type comes from the file extension and is compared in upper case, so
            // "image/png" and "IMAGE/PNG" both match the image branch.
            var mimeType = new CommonFileTypes().GetMimeType(this._fileItem.Extension);

            if (wvFilePreview.IsEnabled && mimeType.ToUpper().Contains("IMAGE/"))
            {
                // This second lookup is based on the full path and falls back to
                // application/octet-stream if it returns null; it is the type written into the
                // data URI.
                var dataMimeType = MimeMapping.GetMimeMapping(fileFullpath) ?? "application/octet-stream";

                // The whole file is read into memory and inlined as base64, so the web view never
                // opens the file path itself.
                string img = Convert.ToBase64String(File.ReadAllBytes(fileFullpath));
                // The CSS sizes the image to the viewport height and full width, and object-fit
                // contain keeps its aspect ratio.
                string html = @"
<!DOCTYPE html><html><head><style>img {  height: 100vh;  width: 100%;  object-fit: contain;}</style></head>
<body>   
<img class='img' src='data: " + dataMimeType + ";base64," + img + "' ></body>";

                wvFilePreview.Visibility = Visibility.Visible;
                wvFilePreview.NavigateToString(html);
            }
            else if (wvFilePreview.IsEnabled && mimeType.ToUpper().Contains("DICOM"))
            {
                // The DICOM viewer is an HTML template resource whose {{img}} placeholder is
                // replaced with the file's base64 content.
                var dicomViewer = Properties.Resources.DicomViewer;

                string img = Convert.ToBase64String(File.ReadAllBytes(fileFullpath));


                wvFilePreview.Visibility = Visibility.Visible;
                wvFilePreview.NavigateToString(dicomViewer.Replace("{{img}}", img));
            }
            else if (wbBrowser.IsEnabled)
            {
                // Other types go to the browser control by file path; this branch is also skipped
                // when elevated, because the browser control is disabled too.
                wbBrowser.Visibility = Visibility.Visible;
                wbBrowser.Navigate(fileFullpath);
            }


        }

       
        #endregion

        /* METHODS */
        #region Methods

        private static bool IsElevated()
        {
            // Checks whether the owner of the current process token is the built-in Administrators
            // group, which holds for an elevated administrator token.
            return WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid);
        }

        private void filePreview_Resize()
        {

        }


        /// <summary>
        /// Populate the file user control and set the selected file in the extension files list view
        /// </summary>
        private void PopulateFilesUserControl()
        {
            string message = String.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name,
                    MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(message);

            // Binding the item as DataContext lets the file control display its properties.
            ucFileWorkFlowItem.DataContext = _fileItem;
        }

        private void PopulateUserDeviceProfile()
        {
            string message = String.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name,
                    MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(message);
        }


        #endregion

        /* BUTTON & MENU CONTROL EVENTS */
        #region Button Menu Control(s) Events

        private void SendFile_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            //if the file isn't failed and the file encounter is not null
            e.CanExecute = (_fileItem.CurrentStatus != UploadableStatuses.ERROR &&
                            (_fileItem.Encounter != null));
        }

        /// <summary>
        /// ReadyForUpload hands the item to background upload, then Close triggers Window_Closing,
        /// which disposes the viewers and notifies the owner.
        /// </summary>
        private void SendFile_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            string message = String.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name,
                MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(message);

            //Prepare the file for upload in the background process
            _fileItem.ReadyForUpload();

            //Close the file preview window
            Close();
        }

        /// <summary>
        /// Closing runs the same Window_Closing cleanup as the send path.
        /// </summary>
        private void CloseFilePreview_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Cancel and close are always available, whatever the item's status.
        /// </summary>
        private void CancelSendFile_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CloseFilePreview_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DeleteFile_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Delete is disabled for items in the ERROR status, matching the send command's status
            // check.
            e.CanExecute = (_fileItem.CurrentStatus != UploadableStatuses.ERROR);
        }

        private void DeleteFile_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The item is only changed if the user answers Yes; No leaves both the file and the
            // window as they are.
            if (MessageBox.Show("Are you sure you want to delete this file?", "Confirm Delete",
                MessageBoxButton.YesNo, MessageBoxImage.Question).Equals(MessageBoxResult.Yes))
            {
                _fileItem.CloseDetailsDelete(true);
            }
        }
        /// <summary>
        /// Logs the event name in place of a method name, and the null-conditional invoke makes
        /// raising an event with no subscribers do nothing.
        /// </summary>
        private void OnRaiseEvent(string eventname, SendFilesDelegate delegateevent, SendFilesEventArgs args)
        {
            string message = String.Format("Class {0} Method {1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name,
                    eventname);
            _Logger.Info(message);

            delegateevent?.Invoke(this, args);
        }
        #endregion

        /* EVENT HANDLERS */
        #region Event Handlers
        /// <summary>
        /// Dispose of the preview window and associated objects
        /// </summary> 
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //Dispose the browser object
            wbBrowser.Dispose();
            // Both viewers are disposed before the callback so the owner gets the window after its
            // viewers are released.
            wvFilePreview.Dispose();

            //Trigger/Raise the DisconnectWindow delegate method
            DisconnectWindow(this, true);
        }
        #endregion

        /*PROPERTIES*/
        #region Properties
        public bool IsDisposed
        {
            get
            {
                // Reads the non-public IsDisposed property of Window through reflection, because
                // Window exposes no public equivalent.
                PropertyInfo property = typeof(Window).GetProperty(
                    "IsDisposed",
                    BindingFlags.NonPublic | BindingFlags.Instance);

                return (bool)property.GetValue(this);
            }
        }
        #endregion
    }
}
