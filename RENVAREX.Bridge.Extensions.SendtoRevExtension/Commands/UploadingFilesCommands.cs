/*
 * Defines one routed command, CloseDialog, created in the static constructor with Alt+C and
 * exposed read-only. FilterBuilderCommands.CancelEdit uses the same gesture.
 */
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.Commands
{
    public class UploadingFilesCommands
    {
        static RoutedUICommand _closeDialog;


        static UploadingFilesCommands()
        {
            InputGestureCollection closeDialogcollection = new InputGestureCollection();
            closeDialogcollection.Add(new KeyGesture(Key.C, ModifierKeys.Alt, "Alt+C"));
            _closeDialog = new RoutedUICommand("Close Dialog", "Close Dialog",
                typeof(UploadingFilesCommands), closeDialogcollection);
        }

        public static RoutedUICommand CloseDialog
        {
            get
            {
                return _closeDialog;
            }
        }


    }
}
