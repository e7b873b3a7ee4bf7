/*
 * Starts a WPF application after constructing two objects whose references are discarded, so only
 * their constructors' effects matter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>


  public partial class App : Application
  {
    [STAThread]
    public static void Main(string[] cliArgs)
    {
      // This runs before the App exists, so whatever it sets up is ready before XAML loads.
      _ = new ConfigSettings();

      _ = new AppExtRuntimeContext(new Dictionary<string, string>()
      {
        {"AppExtension", "RENVAREX.Bridge.Extensions.SendtoRevExtension"},
        {"Class", "RENVAREX.Bridge.Extensions.SendtoRevExtension.ConfigureAppExtension"},
        {"ActionType", "Folder"},
        {"Folder", @"C:\Temp\RAPDxResults"}
      },
      AppExtRuntimeContext.ActionTypes.Start);

      App app = new App();
      // InitializeComponent must precede Run so App.xaml resources load first.
      app.InitializeComponent();
      app.Run();
    }

    private static void LaunchAppExtension()
    {
      var assemblyName = "RENVAREX.Bridge.Extensions.SendtoRevExtension";
      var className = $"{assemblyName}.SendToRevWatchersExtension";

      // CreateInstance returns an ObjectHandle; Unwrap yields the object, and the cast throws if
      // it isn't a LocalAppExtensionBase.
      var _ = (LocalAppExtensionBase)Activator.CreateInstance(assemblyName, className).Unwrap();
    }
  }
}
