namespace RENVAREX.EvveTix.BridgeManager
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Windows;
    using AutoUpdaterDotNET;
    using log4net;
    using Microsoft.Shell;


    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ISingleInstanceApp
    {
        /// <summary>
        /// The static log object for logging messages
        /// </summary>
        static readonly ILog _Logger = LogManager.GetLogger(typeof(App).Name);

        /// <summary>
        /// Every application must have a unique identifier,
        /// which the single instance helper classes use to identify each other.
        /// </summary>
        private const string _unique = "RevIntegratorforImaging-ManagingApp";

        /// <summary>
        /// Constructs App.
        /// </summary>
        public App()
        {
            // Configure logging as the very first step
            log4net.Config.XmlConfigurator.Configure();

            // Set up so that external reference can be made.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // Register the first chance exceptions, for logging purposes.
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Unhandled exceptions are logged only; the process still terminates as usual.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomainUnhandledExceptionHandler);
            // Fires for every thrown exception, including ones later caught, so the log records
            // handled errors as well.
            currentDomain.FirstChanceException += new EventHandler<FirstChanceExceptionEventArgs>(AppDomainFirstChanceExceptionHandler);
        }

        #region Logging
        //Add more info to logs about firstchanceexceptions
        private void AppDomainFirstChanceExceptionHandler(object sender, FirstChanceExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            // The handler may itself throw an exception, which raises this event again.
            String message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
            _Logger.Error(message);
        }

        /// <summary>
        /// Handle the unhandled exceptions with this.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;

            String message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
            _Logger.Error(message);
        }
        #endregion

        #region Startup
        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] cliArgs)
        {
            string message = "Initial invocation of the BridgeManager App, inside Main procedure.";
            _Logger.Info(message);

            // Ensure that there is only one instance of this UI.
            if (SingleInstance<App>.InitializeAsFirstInstance(_unique))
            {
                // The update check starts only in the first instance, before the app object
                // exists.
                AutoUpdater.Start("https://updates.example/downloads/RevIntegratorImaging.Update.xml", (Assembly)null);
                // A new instance was created, but it has to wait until the need instance
                // run notification before doing the app initialization.
                message = "Starting up a single instance of the application, with raw arguments: ";
                _Logger.Info(message);
    
               var app = new App();
                // Setup for when a subsequent invocation occurs.
                app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
                app.InitializeComponent();

                // Must run before app.Run, since Run blocks until shutdown.
                var actionMgrHelper = new ActionManagerHelper();
                actionMgrHelper.InitializeApp(cliArgs);
                // When application is single instance, the above main window cannot be responsive.  Once the main 
                // window (i.e. management window) is closed, that will allow the system tray to go responsive and the
                // application can be terminated after all windows are closed and system tray is exited.
                app.Run();

                _Logger.Info("***End of initial invocation***");

                // Releases the single-instance registration only after Run returns, so later
                // launches can become first.
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Occurs when a subsequent invocation of the application occurs.
        /// This runs in the context of the first running instance.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool SignalExternalCommandLineArgs(System.Collections.Generic.IList<string> args)
        {
            // Prepare the data store.  This is a new object just populate the default values.
            var message = "A subsequent invocation of this application occurred.";
            _Logger.Info(message);
            // A fresh helper means fresh tray and browser managers, and new sync managers start
            // for the forwarded arguments.
            var actionMgrHelper = new ActionManagerHelper();
            // Convert the IList argument back to the expected array of command line arguments.
            actionMgrHelper.InitializeApp(args.ToArray());

            message = "***End of subsequent invocation***";
            _Logger.Info(message);

            // True tells the single-instance helper the arguments were handled.
            return true;
        }
        #endregion

    }
}
