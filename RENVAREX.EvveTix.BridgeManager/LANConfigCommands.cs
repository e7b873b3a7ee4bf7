/*
 * Declares three WPF routed commands for starting a service, stopping it and launching a client.
 * Each is created once in the static constructor with a single Alt key shortcut and is exposed
 * through a get-only static property.
 */
namespace RENVAREX.EvveTix.BridgeManager
{
    using System.Windows.Input;

    public class LANConfigCommands
    {
        static RoutedUICommand _startService;
        static RoutedUICommand _stopService;
        static RoutedUICommand _launchClient;
        /// <summary>
        /// Each command uses the same string for its display text and its name, so code that
        /// matches on Name sees the same words the user sees.
        /// </summary>
        static LANConfigCommands()
        {
            InputGestureCollection inputs = new InputGestureCollection();
            inputs.Add(new KeyGesture(Key.A, ModifierKeys.Alt, "Alt+A"));
            _startService = new RoutedUICommand("Start Service", "Start Service", typeof(LANConfigCommands), inputs);

            InputGestureCollection inputs2 = new InputGestureCollection();
            inputs2.Add(new KeyGesture(Key.P, ModifierKeys.Alt, "Alt+P"));
            _stopService = new RoutedUICommand("Stop Service", "Stop Service", typeof(LANConfigCommands), inputs2);

            InputGestureCollection inputs3 = new InputGestureCollection();
            inputs3.Add(new KeyGesture(Key.L, ModifierKeys.Alt, "Alt+L"));
            _launchClient = new RoutedUICommand("Launch Client", "Launch Client", typeof(LANConfigCommands), inputs3);

        }
        public static RoutedUICommand StartService
        {
            get { return _startService; }
        }

        public static RoutedUICommand StopService
        {
            get { return _stopService; }
        }

        public static RoutedUICommand LaunchClient
        {
            get { return _launchClient; }
        }
    }
}
