using System.Windows;

namespace RENVAREX.EvveTix.DriveMapping
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Configured before the window is built, so its constructor can already log.
            log4net.Config.XmlConfigurator.Configure();
        }
    }
}
