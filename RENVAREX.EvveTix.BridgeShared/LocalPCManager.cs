using RENVAREX.EvveTix.BridgeShared.Security;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Threading;

namespace RENVAREX.EvveTix.BridgeShared
{
  public static class LocalPCManager
  {
    public static void KillApplication(string appName)
    {
      if (Process.GetProcessesByName(appName).FirstOrDefault(p => p.MainModule.FileName.Contains(appName)) != null)
      {
        foreach (Process process in Process.GetProcessesByName(appName))
        {
          Console.WriteLine("Exiting process named {0}", process.ProcessName);
          process.Kill();
        }
      }
    }

    public static void StartUpApplication(string appName)
    {
      Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

      Process.Start(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + appName);

      //pause - the app needs to start up before it can be accessed - otherwise checks for the named process will confuse this with the
      //start up sequence.
      Thread.Sleep(4000);
    }

    public static void DeleteDirectory(DirectoryInfo dirInfo)
    {
      try
      {
        Console.WriteLine("Deleting directory {0}", dirInfo.FullName);

        //delete all child directories and ensure all files within the directory are deleted
        Directory.Delete(dirInfo.FullName, true);
      }
      catch (Exception e)
      {
        Console.WriteLine("Exception: {0}-{1}", e.Source, e.Message);
      }
    }

    public static void SetPermissionsOnInstallationDirectory()
    {
      string execDir = GetExecutingAssemblyRootDirectory();
      string execLogDir = System.IO.Path.Combine(execDir, "Logs");

      //add permissions to the installation directory for the Administrators and Users groups; users
      //run the installed files and write the logs, but may not replace the files or change who else can

      if (Directory.Exists(execDir))
      {
        SecurityHelper.SetFullControlonDirectory(execDir, "Administrators");
        SecurityHelper.SetFullControlonDirectory(execDir, "Users", FileSystemRights.ReadAndExecute);
        Directory.CreateDirectory(execLogDir);
      }

      if (Directory.Exists(execLogDir))
      {
        SecurityHelper.SetFullControlonDirectory(execLogDir, "Administrators");
        SecurityHelper.SetFullControlonDirectory(execLogDir, "Users", FileSystemRights.Modify);
      }
    }

    /// <summary>
    ///   Gets the executing assembly.
    /// </summary>
    public static String GetExecutingAssembly()
    {
      return new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
    }

    /// <summary>
    ///   Gets the executing assembly root directory.
    /// </summary>
    public static String GetExecutingAssemblyRootDirectory()
    {
      FileInfo fileInfo = new FileInfo(GetExecutingAssembly());
      return fileInfo.DirectoryName;
    }
  }
}
