/*
 * Defines three WPF routed commands for a configuration screen (save and close, test connection,
 * setting details), each tied to an Alt key shortcut. They are exposed through get-only static
 * properties that XAML or code can reference.
 */
namespace RENVAREX.EvveTix.BridgeManager
{
    using System.Windows.Input;

    public class ConfigCommands
    {
        static RoutedUICommand _saveAndClose;
        static RoutedUICommand _testConnection;
        static RoutedUICommand _settingDetails;
        /// <summary>
        /// Runs once, before the first property read. Each command gets its own gesture collection
        /// holding one KeyGesture, whose third argument is only the shortcut text shown to the
        /// user.
        /// </summary>
        static ConfigCommands()
        {
            InputGestureCollection inputs = new InputGestureCollection();
            inputs.Add(new KeyGesture(Key.S, ModifierKeys.Alt, "Alt+S"));
            _saveAndClose = new RoutedUICommand("Save and Close", "Save and Close", typeof(ConfigCommands), inputs);

            InputGestureCollection inputs2 = new InputGestureCollection();
            inputs2.Add(new KeyGesture(Key.T, ModifierKeys.Alt, "Alt+T"));
            _testConnection = new RoutedUICommand("Test Connection", "Test Connection", typeof(ConfigCommands), inputs2);

            InputGestureCollection inputs3 = new InputGestureCollection();
            inputs3.Add(new KeyGesture(Key.D, ModifierKeys.Alt, "Alt+D"));
            _settingDetails = new RoutedUICommand("Setting Details", "Setting Detaails", typeof(ConfigCommands), inputs3);

        }
        /// <summary>
        /// A routed command has no handler of its own; a CommandBinding on the element tree that
        /// holds this same instance decides what happens.
        /// </summary>
        public static RoutedUICommand SaveandClose
        {
            get { return _saveAndClose; }
        }

        public static RoutedUICommand TestConnection
        {
            get { return _testConnection; }
        }

        public static RoutedUICommand SettingDetails
        {
            get { return _settingDetails; }
        }
    }
}
