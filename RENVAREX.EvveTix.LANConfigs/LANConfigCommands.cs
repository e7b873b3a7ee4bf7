/*
 * Defines three WPF routed commands, Start Service, Stop Service and Launch Client, each with a
 * keyboard shortcut, for views to bind to. The static constructor builds them once, before any
 * property is first read, and the properties hand out those same shared instances.
 */
namespace RENVAREX.EvveTix.LANConfigs
{
    using System.Windows.Input;
    public class LANConfigCommands
    {
        /// <summary>
        /// Each command uses the same text as its display label and its name, is owned by this
        /// class, and carries one Alt gesture: Alt+A starts, Alt+P stops and Alt+L launches.
        /// </summary>
        static LANConfigCommands()
        {
            //define command parameters
            InputGestureCollection startServiceGestures = new InputGestureCollection
            {
                new KeyGesture(Key.A, ModifierKeys.Alt, "Alt+A")
            };
            // The command holds no behaviour itself; what it does comes from whichever
            // CommandBinding handles it.
            _startService = new RoutedUICommand("Start Service", "Start Service", typeof(LANConfigCommands), startServiceGestures);

            InputGestureCollection stopServiceGestures = new InputGestureCollection
            {
                new KeyGesture(Key.P, ModifierKeys.Alt, "Alt+P")
            };
            _stopService = new RoutedUICommand("Stop Service", "Stop Service", typeof(LANConfigCommands), stopServiceGestures);

            InputGestureCollection launchClientGestures = new InputGestureCollection
            {
                new KeyGesture(Key.L, ModifierKeys.Alt, "Alt+L")
            };
            _launchClient = new RoutedUICommand("Launch Client", "Launch Client", typeof(LANConfigCommands), launchClientGestures);
        }
        //Routed commmands available 
        private static RoutedUICommand _startService;
        private static RoutedUICommand _stopService;
        private static RoutedUICommand _launchClient;

        //Commands only available through properties
        public static RoutedUICommand StartService
        {
            get
            {
                return _startService;
            }
        }

        public static RoutedUICommand StopService
        {
            get
            {
                return _stopService;
            }
        }

        public static RoutedUICommand LaunchClient
        {
            get
            {
                return _launchClient;
            }
        }
    }
}
