/*
 * Defines eight routed commands for the file-sending view: send, cancel send, refresh, two detail
 * commands, select, delete and upload. All eight are created in one static constructor, and each
 * is exposed through a getter-only static property. Five of them get an Alt key gesture; the rest
 * get empty gesture collections and can only be triggered through bindings. This class is declared
 * in the extension's root namespace rather than its Commands namespace, so XAML and code must
 * reference it there.
 */
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    public class SendToRevCommands
    {
        static RoutedUICommand _sendFiles;
        static RoutedUICommand _cancelSendFiles;
        static RoutedUICommand _refreshFiles;
        static RoutedUICommand _fileDetails;
        static RoutedUICommand _fileDetail;
        static RoutedUICommand _selectFile;
        static RoutedUICommand _deleteFile;
        static RoutedUICommand _uploadFile;

        /// <summary>
        /// Every command is built here, once, before any property is first read.
        /// </summary>
        static SendToRevCommands()
        {
            InputGestureCollection sendfilescollection = new InputGestureCollection();
            sendfilescollection.Add(new KeyGesture(Key.S, ModifierKeys.Alt, "Alt+S"));
            _sendFiles = new RoutedUICommand("Send Files", "Send Files",
                typeof(SendToRevCommands), sendfilescollection);

            InputGestureCollection cancelsendfilescollection = new InputGestureCollection();
            cancelsendfilescollection.Add(new KeyGesture(Key.X, ModifierKeys.Alt, "Alt+X"));
            _cancelSendFiles = new RoutedUICommand("Cancel Send Files", "Cancel Send Files",
                typeof(SendToRevCommands), cancelsendfilescollection);

            InputGestureCollection refreshfilescollection = new InputGestureCollection();
            refreshfilescollection.Add(new KeyGesture(Key.R, ModifierKeys.Alt, "Alt+R"));
            _refreshFiles = new RoutedUICommand("Refresh Files", "Refresh Files",
                typeof(SendToRevCommands), refreshfilescollection);

            // FileDetails and FileDetail are separate command objects, so a binding handled for
            // one does not respond to the other.
            InputGestureCollection filedetailsfilescollection = new InputGestureCollection();
            filedetailsfilescollection.Add(new KeyGesture(Key.D, ModifierKeys.Alt, "Alt+D"));
            _fileDetails = new RoutedUICommand("File Details", "File Details",
                typeof(SendToRevCommands), filedetailsfilescollection);

            // The gesture collection stays empty, so no key triggers FileDetail.
            InputGestureCollection filedetailisfilescollection = new InputGestureCollection();
            _fileDetail = new RoutedUICommand("File Detail", "File Detail",
                typeof(SendToRevCommands), filedetailisfilescollection);

            // Alt+Z is the only gesture in the shown command classes that no other class also
            // uses.
            InputGestureCollection selectfilesfilescollection = new InputGestureCollection();
            selectfilesfilescollection.Add(new KeyGesture(Key.Z, ModifierKeys.Alt, "Alt+Z"));
            _selectFile = new RoutedUICommand("Select File", "Select File",
                typeof(SendToRevCommands), selectfilesfilescollection);

            // No shortcut is added. This command is also a different object from
            // FilePreviewCommands.DeleteFile despite the same text, so handlers for one never fire
            // for the other.
            InputGestureCollection deletefilesfilescollection = new InputGestureCollection();
            _deleteFile = new RoutedUICommand("Delete File", "Delete File",
                typeof(SendToRevCommands), deletefilesfilescollection);

            InputGestureCollection uploadfilesfilescollection = new InputGestureCollection();
            // UploadFile has no shortcut either.
            _uploadFile = new RoutedUICommand("Upload File", "Upload File",
                typeof(SendToRevCommands), uploadfilesfilescollection);
        }

        /// <summary>
        /// The getters only return the fields set in the static constructor, and with no setters
        /// the commands cannot be swapped at run time.
        /// </summary>
        public static RoutedUICommand SendFiles
        {
            get
            {
                return _sendFiles;
            }
        }

        public static RoutedUICommand CancelSendFiles
        {
            get
            {
                return _cancelSendFiles;
            }
        }

        public static RoutedUICommand RefreshFiles
        {
            get
            {
                return _refreshFiles;
            }
        }

        public static RoutedUICommand FileDetails
        {
            get
            {
                return _fileDetails;
            }
        }

        public static RoutedUICommand FileDetail
        {
            get
            {
                return _fileDetail;
            }
        }

        public static RoutedUICommand SelectFile
        {
            get
            {
                return _selectFile;
            }
        }

        public static RoutedUICommand DeleteFile
        {
            get
            {
                return _deleteFile;
            }
        }

        public static RoutedUICommand UploadFile
        {
            get
            {
                return _uploadFile;
            }
        }
    }
}
