/*
 * Builds the five routed commands once, each bound to Alt plus one letter, and hands out the same
 * instances through read-only properties. Create takes the command's name from its display text
 * with the spaces removed, so "Create Share" becomes "CreateShare", and makes SharingCommands the
 * owner type.
 */
namespace RENVAREX.EvveTix.BridgeShared.Commands
{
    using System.Windows.Input;

    /// <summary>
    /// Routed commands for the network sharing screen.
    /// </summary>
    public static class SharingCommands
    {
        static RoutedUICommand _createShare = Create("Create Share", Key.C);
        static RoutedUICommand _deleteShare = Create("Delete Share", Key.D);
        static RoutedUICommand _startBroadcast = Create("Start Broadcast", Key.B);
        static RoutedUICommand _stopBroadcast = Create("Stop Broadcast", Key.E);
        static RoutedUICommand _exit = Create("Exit", Key.X);

        static RoutedUICommand Create(string text, Key key)
        {
            InputGestureCollection inputs = new InputGestureCollection();
            // The gesture's display string is "Alt+" followed by the Key's name, so Key.B shows as
            // "Alt+B".
            inputs.Add(new KeyGesture(key, ModifierKeys.Alt, "Alt+" + key));
            return new RoutedUICommand(text, text.Replace(" ", string.Empty), typeof(SharingCommands), inputs);
        }

        public static RoutedUICommand CreateShare
        {
            get { return _createShare; }
        }

        public static RoutedUICommand DeleteShare
        {
            get { return _deleteShare; }
        }

        public static RoutedUICommand StartBroadcast
        {
            get { return _startBroadcast; }
        }

        public static RoutedUICommand StopBroadcast
        {
            get { return _stopBroadcast; }
        }

        public static RoutedUICommand Exit
        {
            get { return _exit; }
        }
    }
}
