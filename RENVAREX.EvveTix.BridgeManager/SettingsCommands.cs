/*
 * Builds two routed UI commands once, in a static constructor, each with its own keyboard gesture:
 * Save and Close on Alt+S and Test Connection on Alt+T. The read-only properties hand out those
 * same instances, so every binding shares one command object. ConfigCommands is given to both as
 * the owner type.
 */
using System.Windows.Input;

namespace RENVAREX.EvveTix.BridgeManager
{
    public class SettingsCommands
    {
        static SettingsCommands()
        {
            InputGestureCollection _inputGestureSaveandClose = new InputGestureCollection();
            _inputGestureSaveandClose.Add(new KeyGesture(Key.S, ModifierKeys.Alt, "Alt+S"));
            _saveAndClose = new RoutedUICommand("Save and Close", "Save and Close", typeof(ConfigCommands), _inputGestureSaveandClose);

            InputGestureCollection _inputGestureTestConnection = new InputGestureCollection();
            _inputGestureTestConnection.Add(new KeyGesture(Key.T, ModifierKeys.Alt, "Alt+T"));
            _testConnection = new RoutedUICommand("Test Connection", "Test Connection", typeof(ConfigCommands), _inputGestureTestConnection);

        }

        private static RoutedUICommand _saveAndClose;
        public static RoutedUICommand SaveandClose
        {
            get { return _saveAndClose; }
        }

        private static RoutedUICommand _testConnection;
        public static RoutedUICommand TestConnection
        {
            get { return _testConnection; }
        }
    }
}
