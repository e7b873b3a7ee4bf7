/*
 * Defines three routed commands for editing a filter: confirm, cancel and close. They are built
 * once in the static constructor, each with one Alt gesture, and exposed through read-only static
 * properties.
 */
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.Commands
{
    public class FilterBuilderCommands
    {
        static RoutedUICommand _okEdit;
        static RoutedUICommand _cancelEdit;
        static RoutedUICommand _close;

        /// <summary>
        /// Alt+X is also given to FilePreviewCommands.CloseFilePreview and
        /// SendToRevCommands.CancelSendFiles, and Alt+C to UploadingFilesCommands.CloseDialog.
        /// Which handler runs depends on the bindings in scope where the key press is routed.
        /// </summary>
        static FilterBuilderCommands()
        {
            InputGestureCollection okeditcollection = new InputGestureCollection();
            okeditcollection.Add(new KeyGesture(Key.O, ModifierKeys.Alt, "Alt+O"));
            _okEdit = new RoutedUICommand("OK Edit", "OK Edit",
                typeof(FilterBuilderCommands), okeditcollection);

            InputGestureCollection cancelEditcollection = new InputGestureCollection();
            cancelEditcollection.Add(new KeyGesture(Key.C, ModifierKeys.Alt, "Alt+C"));
            _cancelEdit = new RoutedUICommand("Cancel Edit", "Cancel Edit",
                typeof(FilterBuilderCommands), cancelEditcollection);

            InputGestureCollection closecollection = new InputGestureCollection();
            closecollection.Add(new KeyGesture(Key.X, ModifierKeys.Alt, "Alt+X"));
            _close = new RoutedUICommand("Close", "Close",
                typeof(FilterBuilderCommands), closecollection);
        }

        /// <summary>
        /// Each property has only a getter over a field set in the static constructor, so a command
        /// instance stays the same for the life of the process.
        /// </summary>
        public static RoutedUICommand OKEdit
        {
            get
            {
                return _okEdit;
            }
        }

        public static RoutedUICommand CancelEdit
        {
            get
            {
                return _cancelEdit;
            }
        }

        public static RoutedUICommand Close
        {
            get
            {
                return _close;
            }
        }
    }
}
