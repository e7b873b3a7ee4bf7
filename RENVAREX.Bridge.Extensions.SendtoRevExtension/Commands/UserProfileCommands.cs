/*
 * Defines four WPF routed UI commands for user profiles (add, refresh, delete, save), each bound
 * to an Alt+letter key gesture. A static constructor builds each command once with its text, name,
 * owner type and gesture collection. Read-only static properties hand out those shared instances
 * so views and command bindings can refer to them. The commands hold no execution logic; whatever
 * binds them supplies the Execute and CanExecute handlers.
 */
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.Commands
{
    public class UserProfileCommands
    {
        static readonly RoutedUICommand _addUserProfile;
        static readonly RoutedUICommand _refreshProfiles;
        static readonly RoutedUICommand _deleteUserProfile;
        static readonly RoutedUICommand _saveProfile;

        /// <summary>
        /// Runs before the first property access, so the getters never return null; the readonly
        /// fields can only be assigned here. The string given to each KeyGesture is the shortcut
        /// text that menus display.
        /// </summary>
        static UserProfileCommands()
        {
            InputGestureCollection addUserProfileGestures = new InputGestureCollection();
            addUserProfileGestures.Add(new KeyGesture(Key.A, ModifierKeys.Alt, "Alt+A"));
            _addUserProfile = new RoutedUICommand("Add User Profile", "Add User Profile", typeof(UserProfileCommands), addUserProfileGestures);


            InputGestureCollection refreshProfilesGestures = new InputGestureCollection();
            refreshProfilesGestures.Add(new KeyGesture(Key.R, ModifierKeys.Alt, "Alt+R"));
            _refreshProfiles = new RoutedUICommand("Refresh User Profiles", "Refresh User Profiles", typeof(UserProfileCommands), refreshProfilesGestures);

            InputGestureCollection deleteUserProfileGestures = new InputGestureCollection();
            deleteUserProfileGestures.Add(new KeyGesture(Key.D, ModifierKeys.Alt, "Alt+D"));
            _deleteUserProfile = new RoutedUICommand("Delete User Profile", "Delete User Profile", typeof(UserProfileCommands), deleteUserProfileGestures);

            InputGestureCollection saveUserProfileGestures = new InputGestureCollection();
            saveUserProfileGestures.Add(new KeyGesture(Key.S, ModifierKeys.Alt, "Alt+S"));
            _saveProfile = new RoutedUICommand("Save User Profile", "Save User Profile", typeof(UserProfileCommands), saveUserProfileGestures);
        }

        #region PublicCommands

        /// <summary>
        /// Each getter returns the same instance every time, so bindings in different views route
        /// to the same handlers.
        /// </summary>
        public static RoutedUICommand AddUserProfile
        {
            get
            {
                return _addUserProfile;
            }
        }

        public static RoutedUICommand RefreshProfiles
        {
            get
            {
                return _refreshProfiles;
            }
        }

        public static RoutedUICommand DeleteUserProfile
        {
            get
            {
                return _deleteUserProfile;
            }
        }

        public static RoutedUICommand SaveUserProfile
        {
            get
            {
                return _saveProfile;
            }
        }

        #endregion
    }
}
