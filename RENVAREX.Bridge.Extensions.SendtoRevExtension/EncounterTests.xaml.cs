using System.ComponentModel;
using System.Reflection;
using System.Windows;
using log4net;
using RENVAREX.Bridge.Extensions.ExtensionControlLibrary;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Interaction logic for EncounterTests.xaml.
    /// </summary>
    public partial class EncounterTests : Window
    {
        /* Event declarations per logging standards */
        public event WorkFlowTestSelectedDelegate WorkFlowTestSelectedEvent;

        /* Log4Net logger as per standards */
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(EncounterTests).Name);

        /* Create dependency properties */
        public static readonly DependencyProperty SharedConfigSettingsProperty = DependencyProperty.Register("SharedConfigSettings", typeof(SharedConfigSettings), typeof(EncounterTests),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// A dependency property that allows the SharedConfigSettings to be passed to the EncounterTests class
        /// </summary>
        public SharedConfigSettings SharedConfigSettings
        {
            // The property is registered with Inherits, so elements in this window's tree read the
            // same value unless they set their own.
            get { return (SharedConfigSettings)GetValue(SharedConfigSettingsProperty); }
            set { SetValue(SharedConfigSettingsProperty, value); }
        }

        /// <summary>
        /// The EncounterTests class constructor
        /// </summary>
        /// <param name="sharedConfigSettings">SharedConfigSettings (configuration settings) object</param>
        public EncounterTests(SharedConfigSettings sharedConfigSettings)
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);

            //If in design mode dont load this as the SharedConfigSettings collection object wont be passed by the parent and it will cause the component to crash
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Returning here skips InitializeComponent, so a designer instance has no child
                // controls and no handler on ucEncounterTests.
                return;
            }

            // This is set before InitializeComponent so the settings are already in place when the
            // child controls are built.
            SharedConfigSettings = sharedConfigSettings;

            InitializeComponent();

            // This must follow InitializeComponent, because ucEncounterTests exists only once the
            // XAML has been loaded.
            PopulateUserControls();
        }

        /// <summary>
        /// A method to populate the user controls with data
        /// </summary>
        private void PopulateUserControls()
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            // The user control gets the settings before Initialize, which then runs against them.
            ucEncounterTests.SharedConfigSettings = SharedConfigSettings;
            ucEncounterTests.Initialize();
            // The handler is attached only after Initialize, so a selection raised during
            // Initialize is not passed on.
            ucEncounterTests.WorkFlowTestSelectedEvent += WorkFlowTestSelectedHandler;            
        }

        /// <summary>
        /// Handles the WorkFlowTestSelectedEvent event published by ucEncounterTests component
        /// </summary>
        /// <param name="sender">the published event sender object</param>
        /// <param name="e">the published event arguments</param>
        private void WorkFlowTestSelectedHandler(object sender, WorkFlowTestEventArgs e)
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            // The same event arguments are passed up unchanged, and this window becomes the
            // sender.
            OnWorkflowTestChanged(e);
        }

        /// <summary>
        /// A method that raises the WorkFlowTestSelected event when called.
        /// </summary>
        /// <param name="args">The workflow test event arguments</param>
        private void OnWorkflowTestChanged(WorkFlowTestEventArgs args)
        {
            string message = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            // With no subscribers the selection is only logged and goes no further.
            WorkFlowTestSelectedEvent?.Invoke(this, args);
        }
    }
}
