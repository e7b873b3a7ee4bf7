/*
 * Shows today's in-progress patient encounters and reports the chosen one to its host. A load
 * reads the shared config settings on the UI thread, fetches the encounters on a background task,
 * and then runs a continuation on the UI thread. That continuation sets the DataContext to the
 * result array and writes a status message. Selecting a row, or refreshing, raises
 * PatientEncounterSelected with the chosen encounter or with none. The three config and context
 * properties are inheritable dependency properties, so they can come from an ancestor element.
 * Nothing loads until Initialize is called.
 */
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using log4net;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucPatientList.xaml
    /// </summary>
    ///
    public partial class ucPatientList : UserControl
    {
        /// <summary>
        /// The logger is named after the class.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucPatientList).Name);

        public event PatientEncounterSelectedDelegate PatientEncounterSelected;

        /// <summary>
        /// Written by the background task and read by its continuation. A failed load leaves the
        /// previous array in place.
        /// </summary>
        encounterBasic[] _todaysEncounters;

        /// <summary>
        /// The Inherits option lets a value set on an ancestor element flow down to this control
        /// unless it is set locally.
        /// </summary>
        public static readonly DependencyProperty SharedConfigSettingsProperty = DependencyProperty.Register
            ("PatientsSharedConfigSettings", typeof(SharedConfigSettings), typeof(ucAllProfilesList),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public SharedConfigSettings SharedConfigSettings
        {
            get { return (SharedConfigSettings)GetValue(SharedConfigSettingsProperty); }
            set { SetValue(SharedConfigSettingsProperty, value); }
        }

        public static readonly DependencyProperty ExtensionConfigSettingsProperty = DependencyProperty.Register
            ("PatientsExtensionConfigSettings", typeof(ConfigSettings), typeof(ucAllProfilesList),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public ConfigSettings ExtensionConfigSettings
        {
            get { return (ConfigSettings)GetValue(ExtensionConfigSettingsProperty); }
            set { SetValue(ExtensionConfigSettingsProperty, value); }
        }

        public static readonly DependencyProperty AppExtRuntimeContextProperty = DependencyProperty.Register
           ("PatientsAppExtRuntimeContext", typeof(AppExtRuntimeContext), typeof(ucAllProfilesList),
           new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public AppExtRuntimeContext AppExtRuntimeContext
        {
            get { return (AppExtRuntimeContext)GetValue(AppExtRuntimeContextProperty); }
            set { SetValue(AppExtRuntimeContextProperty, value); }
        }

        /// <summary>
        /// In design mode the constructor logs and then returns before InitializeComponent, so
        /// named elements such as lvPatients are never created there.
        /// </summary>
        public ucPatientList()
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                    $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            InitializeComponent();
        }

        /// <summary>
        /// The host should call this once SharedConfigSettings is available, because the value is
        /// read when the load starts.
        /// </summary>
        public void Initialize()
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);
            PopulatePatientEncounters(RefreshCache: true);
        }

        private void PopulatePatientEncounters(bool RefreshCache)
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                    $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);
            // Dependency property values must be read on the control's thread, so the settings are
            // captured here for the background task to use.
            SharedConfigSettings sharedConfigSettings = this.SharedConfigSettings;

            // The task is created unstarted so that the continuation is attached before t.Start
            // queues it.
            Task t = new Task(() =>
            {
                _todaysEncounters = DeviceServiceHelper.ListTodaysInProgressEncounters(sharedConfigSettings, RefreshCache);
            });

            // Runs even if the load throws; then _todaysEncounters keeps its previous value and
            // the status reports the failure.
            t.ContinueWith(antecedent =>
            {
                // A failed load reports its error; a null result and an empty array both produce
                // the "none found" message.
                if (antecedent.IsFaulted)
                {
                    msg = $"Unable to load today's Patient Encounters: {antecedent.Exception.GetBaseException().Message}";
                    _Logger.Error(msg);
                }
                else if (_todaysEncounters != null && _todaysEncounters.Length > 0)
                {
                    msg = $"{_todaysEncounters.Length} Patient Encounters found for today\n";
                }
                else
                {
                    msg = "No Patient Encounters found for today.";
                }

                // The continuation is scheduled on the synchronization context captured when this
                // method runs, which lets it touch the label and DataContext. This method must
                // therefore run on the UI thread. When 3 encounters load, the status reads "3
                // Patient Encounters found for today".
                this.DataContext = _todaysEncounters;
                lbStatus_Text.Content = msg;

            }, TaskScheduler.FromCurrentSynchronizationContext());

            t.Start();
        }

        /// <summary>
        /// Always true, so the refresh stays enabled even while a load is running, and a second
        /// refresh starts another task.
        /// </summary>
        private void RefreshPatients_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                 $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);
            e.CanExecute = true;
        }

        private void RefreshPatients_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                 $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);
            // This text remains until the continuation replaces it with the load result.
            lbStatus_Text.Content = "Refreshing today's Patient Encounters...";

            // The refresh forces a reload past the cache. The selection event below fires at once,
            // before the new list arrives.
            PopulatePatientEncounters(RefreshCache: true);

            // Clear details
            OnPatientEncounterSelected(new PatientEncounterEventArgs(null));
        }
        /// <summary>
        /// The selected item is cast with as, so an item that is not an encounterBasic also
        /// produces null in Encounter.
        /// </summary>
        private void Patients_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                 $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);

            if (lvPatients.SelectedItem != null)
            {
                OnPatientEncounterSelected(new PatientEncounterEventArgs(lvPatients.SelectedItem as encounterBasic));
            }
            else
            {
                OnPatientEncounterSelected(new PatientEncounterEventArgs(null));
            }
        }

        /// <summary>
        /// Concatenating two null names gives an empty string, so the label changes only when at
        /// least one name is present. For a last name "A" with no first name, it shows "A, ". With
        /// no encounter, the label keeps its previous text, such as the refreshing message.
        /// </summary>
        protected void OnPatientEncounterSelected(PatientEncounterEventArgs args)
        {
            string msg = $"Class {System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name} " +
                 $"Method {System.Reflection.MethodBase.GetCurrentMethod().Name} called.";
            _Logger.Info(msg);

            if (!string.IsNullOrEmpty(args?.Encounter?.patientLastName + args?.Encounter?.patientFirstName))
            {
                lbStatus_Text.Content = $"{args?.Encounter?.patientLastName}, {args?.Encounter?.patientFirstName}";
            }           

            // Subscribers receive args whose Encounter is null to mean nothing is selected. With
            // no subscribers, nothing is raised.
            PatientEncounterSelected?.Invoke(this, args);
        }
    }
}
