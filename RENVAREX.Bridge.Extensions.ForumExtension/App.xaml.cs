using System.Windows;

namespace RENVAREX.Bridge.Extensions.ForumExtension
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
