/*
 * Defines three keyboard-bound routed commands for a file preview: sending the file, closing the
 * preview and deleting the file. Each is created once in the static constructor with a single Alt
 * key gesture, and is exposed through a static property whose setter is private, so other code can
 * read the commands but not replace them.
 */
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.Commands
{
    public class FilePreviewCommands
    {
        public static RoutedUICommand SendFile { get; private set; }
        public static RoutedUICommand CloseFilePreview { get; private set; }
        public static RoutedUICommand DeleteFile { get; private set; }

        /// <summary>
        /// The static constructor runs once, before any of the properties is first read, so XAML
        /// bindings that reference these commands always get built instances.
        /// </summary>
        static FilePreviewCommands()
        {
            InputGestureCollection sendFileGestures = new InputGestureCollection();
            // Alt+S, Alt+X and Alt+D are also used by SendToRevCommands; which command wins
            // depends on where the key is routed and which bindings are in scope.
            sendFileGestures.Add(new KeyGesture(Key.S, ModifierKeys.Alt, "Alt+S"));
            // The first argument is the display text, the second the command name, and the owner
            // type ties the command to this class.
            SendFile = new RoutedUICommand("Send File", "Send File",
                typeof(FilePreviewCommands), sendFileGestures);

            InputGestureCollection closeFilePreviewGestures = new InputGestureCollection();
            closeFilePreviewGestures.Add(new KeyGesture(Key.X, ModifierKeys.Alt, "Alt+X"));
            CloseFilePreview = new RoutedUICommand("Close File Preview ", "Close File Preview",
                typeof(FilePreviewCommands), closeFilePreviewGestures);

            InputGestureCollection deleteFileGestures = new InputGestureCollection();
            deleteFileGestures.Add(new KeyGesture(Key.D, ModifierKeys.Alt, "Alt+D"));
            DeleteFile = new RoutedUICommand("Delete File", "Delete File",
                typeof(FilePreviewCommands), deleteFileGestures);
        }
    }
}
