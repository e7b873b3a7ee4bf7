/*
 * Closes leftover top-level browser windows, matched by exact window class and title, through
 * OpenWindowGetter.CloseWindow, and logs each attempt.
 */
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared
{
  public class BrowserManager
  {
    private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(BrowserManager).Name);
    private SharedConfigSettings _configSettings;

    public BrowserManager(SharedConfigSettings configSettings)
    {
      _Logger.Info("Constructor called.");
      _configSettings = configSettings;
    }

    /// <summary>
    /// Each class and title pair closes at most the first window FindWindow returns, by sending
    /// WM_SYSCOMMAND with SC_CLOSE. A pair with no match is skipped quietly, but the log line is
    /// written either way, so it does not prove that a window was closed. A second window with the
    /// same title stays open.
    /// </summary>
    public void CleanUpChromePopupWindows()
    {
      string msg = string.Empty;
      string className = string.Empty;
      string windowName = string.Empty;
        className = "Chrome_RenderWidgetHostHWND";
        windowName = "Chrome Legacy Window";
        OpenWindowGetter.CloseWindow(className, windowName);
        msg = string.Format("CloseWindow called with className {0}, windowName {1}.", className, windowName);
        _Logger.Info(msg);

        className = "Chrome_WidgetWin_1";
        windowName = "New Tab - Google Chrome";
        OpenWindowGetter.CloseWindow(className, windowName);
        msg = string.Format("CloseWindow called with className {0}, windowName {1}.", className, windowName);
        _Logger.Info(msg);

        className = "Chrome_WidgetWin_1";
        windowName = "Untitled - Google Chrome";
        OpenWindowGetter.CloseWindow(className, windowName);
        msg = string.Format("CloseWindow called with className {0}, windowName {1}.", className, windowName);
        _Logger.Info(msg);
    }
  }
}
