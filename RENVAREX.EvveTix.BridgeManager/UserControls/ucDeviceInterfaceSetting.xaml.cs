using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace RENVAREX.EvveTix.BridgeManager.UserControls
{
	/// <summary>
	/// Interaction logic for ucDeviceInterfaceSetting.xaml. Lists the user service settings; Add and
	/// Edit open DeviceInterfaceDetails on a new or the selected setting, Remove takes the selected
	/// one out. The changes are saved with the other settings.
	/// </summary>
	public partial class ucDeviceInterfaceSetting : UserControl
	{
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucDeviceInterfaceSetting).Name);

		private SharedConfigSettings _sharedConfigSettings;

		public SharedConfigSettings SharedConfigSettings
		{
			get { return _sharedConfigSettings; }
			set { _sharedConfigSettings = value; }
		}

		public ucDeviceInterfaceSetting()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception exc)
			{
				string msg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);

				_Logger.Error(msg);
			}
		}

		/// <summary>
		/// Shows the settings of SharedConfigSettings, which must be set first.
		/// </summary>
		public void Initialize()
		{
			lvUserServiceSettings.ItemsSource = _sharedConfigSettings.UserServiceSettingsManager.UserSettings;
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			ShowDetails(new UserServiceSetting());
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			UserServiceSetting setting = lvUserServiceSettings.SelectedItem as UserServiceSetting;
			if (setting != null)
			{
				ShowDetails(setting);
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			UserServiceSetting setting = lvUserServiceSettings.SelectedItem as UserServiceSetting;
			if (setting != null)
			{
				_sharedConfigSettings.UserServiceSettingsManager.RemoveUserServiceSetting(setting);
			}
		}

		private void ShowDetails(UserServiceSetting setting)
		{
			try
			{
				DeviceInterfaceDetails details = new DeviceInterfaceDetails(_sharedConfigSettings, setting);
				details.Owner = Window.GetWindow(this);
				details.ShowDialog();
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
