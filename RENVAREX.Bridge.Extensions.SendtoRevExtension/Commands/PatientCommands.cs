using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.Commands
{
    /// <summary>
    /// Alt+R here is also taken by SendToRevCommands.RefreshFiles, so the two should not be active
    /// in the same focus scope.
    /// </summary>
    public class PatientCommands
    {
        static RoutedUICommand _refreshPatients;

        static PatientCommands()
        {
            InputGestureCollection refreshPatientscollection = new InputGestureCollection();
            refreshPatientscollection.Add(new KeyGesture(Key.R, ModifierKeys.Alt, "Alt+R"));
            _refreshPatients = new RoutedUICommand("Refresh Patients", "Refresh Patients",
                typeof(PatientCommands), refreshPatientscollection);
        }

        public static RoutedUICommand RefreshPatients
        {
            get
            {
                return _refreshPatients;
            }
        }
    }
}
