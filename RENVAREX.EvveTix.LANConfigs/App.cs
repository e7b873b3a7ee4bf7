/*
 * Starts the WPF app by setting up log4net, building the main window with or without the startup
 * arguments, and showing it.
 */
using System.Windows;
using log4net;

namespace RENVAREX.EvveTix.LANConfigs
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
            
        private void App_Startup(object sender, StartupEventArgs e)
        {
            MainWindow mainWindow = null;
            // Runs before either constructor, so any logging during window construction is already
            // configured.
            log4net.Config.XmlConfigurator.Configure();

            // With no arguments, the parameterless constructor is used.
            if(e.Args != null && e.Args.Length > 0)
            {
                mainWindow = new MainWindow(e);
            }
            else
            {
                mainWindow = new MainWindow();
            }

            mainWindow.Show();
        }
        
    }
}
