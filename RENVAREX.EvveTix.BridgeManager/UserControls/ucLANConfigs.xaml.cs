/*
 * Hands LAN configuration over to a separate executable in the install folder. Each button calls
 * LaunchLANConfigs with a mode, which looks for a running copy of that executable. If none is
 * running and the file exists, it starts the executable with a /Mode: argument and shuts this
 * application down. If not, it kills every running copy, waits for each to exit and, when the file
 * exists, calls itself again to take the start path.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace RENVAREX.EvveTix.BridgeManager.UserControls
{
	/// <summary>
	/// Interaction logic for ucLANConfigs.xaml
	/// </summary>
	public partial class ucLANConfigs : UserControl
	{
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucLANConfigs).Name);

		/// <summary>
		/// BROADCASTSERVER maps to the argument /Mode:Server and RECEIVER to /Mode:Receiver.
		/// </summary>
		private enum eModes { BROADCASTSERVER, RECEIVER }
		
		public ucLANConfigs()
		{
			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			try
			{				
				InitializeComponent();
			}
			catch (Exception exc)
			{
				msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}

		private void btnBroadcastServer_Click(object sender, RoutedEventArgs e)
		{
			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			LaunchLANConfigs(eModes.BROADCASTSERVER);
		}

		private void btnReceiver_Click(object sender, RoutedEventArgs e)
		{

			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			LaunchLANConfigs(eModes.RECEIVER);
		}

		private void LaunchLANConfigs(eModes mode)
		{
			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			// Both branches reset the cursor before the application shuts down or the method
			// returns.
			this.Cursor = System.Windows.Input.Cursors.Wait;

			string appName = "RENVAREX.EvveTix.LANConfigs";			
			string appPath = Path.Combine(ConfigHelper.GetInstalledAppPath(), appName + ".exe");

			_Logger.Info(string.Format("Check if {0} is currently running", appName));
			// GetProcessesByName takes the name without ".exe"; the main module path is then
			// checked for the same name.
			var lanProcess = Process.GetProcessesByName(appName).FirstOrDefault(p => p.MainModule.FileName.Contains(appName));

			// Example: with no running copy and no executable, control reaches the else branch,
			// kills nothing and returns at the File.Exists check.
			if (lanProcess == null && File.Exists(appPath))
			{
				_Logger.Info(string.Format("{0} is not currently running, starting up {1}", appName, appPath));

				ProcessStartInfo psiLANConfigs = new ProcessStartInfo(appPath);

				if (mode == eModes.BROADCASTSERVER) 
				{ 
					psiLANConfigs.Arguments ="/Mode:Server"; 
				}

				if (mode == eModes.RECEIVER)
				{ 
					psiLANConfigs.Arguments =  "/Mode:Receiver";
				}

				Process.Start(psiLANConfigs);

				this.Cursor = System.Windows.Input.Cursors.Arrow;

				// The manager closes as soon as the LAN tool has been started.
				Application.Current.Shutdown();
			}
			else
			{
				msg = string.Format("The LAN Configs app at {0} does not exist, or the app might already be running.", appPath);
				_Logger.Warn(msg);

				foreach (Process p in Process.GetProcessesByName(appName))
				{
					msg = string.Format("Killing app name {0} with process id {1}", appName, p.Id);
					_Logger.Info(msg);
					p.Kill();
					p.WaitForExit();
				}

				this.Cursor = System.Windows.Input.Cursors.Arrow;

				// Returning here ends the method when there is no executable to start.
				if (!File.Exists(appPath))
				{
					return;
				}

				msg = "Recursively calling this same method to Launch the LAN Config application.";
				_Logger.Info(msg);
				// The killed processes have exited, so the retry finds none and starts the tool.
				LaunchLANConfigs(mode);
			}
		}
	}
}
