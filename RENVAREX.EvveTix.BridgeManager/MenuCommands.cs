/*
 * Holds the five routed commands behind the application's menu: view logs, about, user guide,
 * drive mapping and network sharing. They are all built in the static constructor, which the
 * runtime runs once before any of them is first read. Every property therefore returns the same
 * instance for the life of the process.
 */
namespace RENVAREX.EvveTix.BridgeManager
{
    using System.Windows.Input;

    public class MenuCommands
    {
        private static RoutedUICommand _viewLogs;
        private static RoutedUICommand _aboutApp;
        private static RoutedUICommand _userGuide;
        private static RoutedUICommand _driveMapping;
        private static RoutedUICommand _networkSharing;

        /// <summary>
        /// Each command gets a fresh InputGestureCollection with one Alt+letter KeyGesture; only
        /// the key and modifier decide what triggers it.
        /// </summary>
        static MenuCommands()
        {
            InputGestureCollection inputs = new InputGestureCollection();
            inputs.Add(new KeyGesture(Key.V, ModifierKeys.Alt, "Alt+V"));
            _viewLogs = new RoutedUICommand("View Logs", "View Logs", typeof(MenuCommands), inputs);

            InputGestureCollection inputs2 = new InputGestureCollection();
            inputs2.Add(new KeyGesture(Key.A, ModifierKeys.Alt, "Alt+A"));
            _aboutApp = new RoutedUICommand("About Application", "About Application", typeof(MenuCommands), inputs2);

            InputGestureCollection inputs3 = new InputGestureCollection();
            inputs3.Add(new KeyGesture(Key.U, ModifierKeys.Alt, "Alt+U"));
            _userGuide = new RoutedUICommand("User Guide", "User Guide", typeof(MenuCommands), inputs3);

            InputGestureCollection inputs4 = new InputGestureCollection();
            inputs4.Add(new KeyGesture(Key.D, ModifierKeys.Alt, "Alt+D"));
            _driveMapping = new RoutedUICommand("Drive Mapping", "Drive Mapping", typeof(MenuCommands), inputs4);

            InputGestureCollection inputs5 = new InputGestureCollection();
            inputs5.Add(new KeyGesture(Key.N, ModifierKeys.Alt, "Alt+N"));
            _networkSharing = new RoutedUICommand("Network Sharing", "Network Sharing", typeof(MenuCommands), inputs5);
        }

        /// <summary>
        /// Returning the stored instance matters, because command bindings match commands by
        /// reference; a new command on each read would never reach its handler.
        /// </summary>
        public static RoutedUICommand ViewLogs
        {
            get { return _viewLogs; }
        }

        public static RoutedUICommand AboutApp
        {
            get { return _aboutApp; }
        }

        public static RoutedUICommand UserGuide
        {
            get { return _userGuide; }
        }

        public static RoutedUICommand DriveMapping
        {
            get { return _driveMapping; }
        }

        public static RoutedUICommand NetworkSharing
        {
            get { return _networkSharing; }
        }
    }
}
