/*
 * Lets the user pick three folders through a folder browser (watched token directory, token
 * archive directory and log file location) and writes each choice into a SharedConfigSettings
 * object. That object is taken from the control's DataContext the first time one is found, in the
 * constructor or at the start of any click, and then kept. Only a confirmed choice sets _isDirty,
 * and every method logs its exceptions instead of passing them on.
 */
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace RENVAREX.EvveTix.BridgeManager.UserControls
{
	/// <summary>
	/// Interaction logic for ucAppSettings.xaml
	/// </summary>
	public partial class ucAppSettings : UserControl
	{
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucAppSettings).Name);

		/// <summary>
		/// Assigned only while null, so once filled it is never replaced, even if DataContext
		/// changes later.
		/// </summary>
		private SharedConfigSettings _sharedConfigSettings;
		/// <summary>
		/// Becomes true when any of the three paths is changed through a dialog; nothing in this
		/// control resets it.
		/// </summary>
		private bool _isDirty;

		public ucAppSettings()
		{
			try
			{
				InitializeComponent();
				InitializeMembers();

				if (_sharedConfigSettings == null)
				{
					if (this.DataContext != null) { _sharedConfigSettings = (SharedConfigSettings)this.DataContext; };
				}

			}
			catch (Exception exc)
			{
				// In the constructor GetCurrentMethod().Name is ".ctor", so a failure logs as
				// "ucAppSettings..ctor exception: <source>-<message>".
				string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name, 
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}

		private void btnTokenWatchedDirectory_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// DataContext is read again here because it may have been assigned after
				// construction; it must be a SharedConfigSettings by the time OK is pressed.
				InitializeMembers();

				System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
				// MyComputer roots the browser tree at the computer node so that every drive can
				// be reached.
				folderDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

				// Cancelling the dialog leaves the settings and the dirty flag untouched.
				if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					_sharedConfigSettings.WatchedTokenDirectory = folderDialog.SelectedPath;
					_isDirty = true;
				}
			}
			catch (Exception exc)
			{
				string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}

		private void btnTokenArchiveDirectory_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				InitializeMembers();

				System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
				folderDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

				if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					_sharedConfigSettings.ArchiveTokenDirectory = folderDialog.SelectedPath;
					_isDirty = true;
				}
			}
			catch (Exception exc)
			{
				string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}

		private void btnLogFileLocation_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				InitializeMembers();

				System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
				folderDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

				if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// This receives a folder path, not a file name, because it comes from a folder
					// browser.
					_sharedConfigSettings.LogFilepath = folderDialog.SelectedPath;
					_isDirty = true;
				}
			}
			catch (Exception exc)
			{
				string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}

		private void InitializeMembers()
		{
			try
			{				
				if (_sharedConfigSettings == null)
				{
					if (this.DataContext != null) { _sharedConfigSettings = (SharedConfigSettings)this.DataContext; };
				}
			}
			catch (Exception exc)
			{
				string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}
	}
}
