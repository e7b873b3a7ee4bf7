using System.Windows;

namespace RENVAREX.Bridge.Extensions.LocalFileExtension {

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application {
    }
}
