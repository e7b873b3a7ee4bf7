/*
 * Points log4net output at a chosen file. The target directory is created if it is missing, the
 * configuration is loaded, and the root logger's file appender is redirected. Failures are logged
 * through the shared Logger and thrown again.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using System;
using System.IO;
using System.Reflection;

namespace RENVAREX.EvveTix.BridgeShared
{
  public static class LogHelper
  {
    public static readonly ILog Logger = LogManager.GetLogger("LogHelper");

    public static void ConfigureLogFile(string path, string filename)
    {
      try
      {
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }
        XmlConfigurator.Configure();

        // The loop stops at the first root FileAppender, so any later file appenders keep their
        // configured file.
        foreach (IAppender appender in ((Hierarchy)LogManager.GetRepository()).Root.Appenders)
        {
          if (appender is FileAppender)
          {
            FileAppender fa = (FileAppender)appender;

            // Create a new file name for the log file.
            string strLogFileName = Path.Combine(path, filename);
            fa.File = strLogFileName;
            fa.ImmediateFlush = true;
            fa.LockingModel = new FileAppender.MinimalLock();
            // ActivateOptions is needed for the new file name and settings to take effect.
            fa.ActivateOptions();

            break;
          }
        }
      }
      catch (Exception ex)
      {
        string errorMessage = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
        Logger.Error(errorMessage);
        throw ex;
      }
    }
  }
}
