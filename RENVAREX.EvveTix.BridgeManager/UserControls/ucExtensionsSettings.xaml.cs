/*
 * Shows one large button per installed application extension and opens that extension's
 * configuration screen when it is clicked. The host sets SharedConfigSettings and
 * ExtensionRuntimeContext, then calls PopulateExtensionsInstalledList, which loads the installed
 * extensions matching the settings' search pattern, caches them and builds buttons carrying each
 * AppExtInfoType as DataContext. The click handler reads that record back and chooses by base
 * class name: a token extension's ConfigManager is shown in an AppExtensionConfigWindow, while a
 * local extension is built with the settings and runtime context and asked to Configure itself.
 */
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RENVAREX.EvveTix.BridgeManager.UserControls
{
	/// <summary>
	/// Interaction logic for ucExtensionsSettings.xaml
	/// </summary>
	public partial class ucExtensionsSettings : UserControl
	{
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucExtensionsSettings).Name);

		/// <summary>
		/// Once filled, this cache is reused by every later PopulateExtensionsInstalledList call,
		/// so extensions installed afterwards appear only in a new instance of this control.
		/// </summary>
		private Dictionary<string, AppExtInfoType> _appExtensionDict = null;
		private SharedConfigSettings _sharedSettings;
		private AppExtRuntimeContext _extRuntimeContext;
		private AppExtInfo _appExtInfo = new AppExtInfo();

		/// <summary>
		/// Must be set before the list is populated or a button is clicked, since both read the
		/// search pattern and base class names from it.
		/// </summary>
		public SharedConfigSettings SharedConfigSettings
		{
			get { return _sharedSettings; }
			set { _sharedSettings = value; }
		}

		public AppExtRuntimeContext ExtensionRuntimeContext
		{
			get { return _extRuntimeContext; }
			set { _extRuntimeContext = value; }
		}

		#region Constructors

		public ucExtensionsSettings()
		{
			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			try
			{
				InitializeComponent();
			}
			catch (Exception exc)
			{
				var errMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);


				_Logger.Error(errMsg);
			}
		}

		#endregion Constructors

		private void btnConfigureAppExtension_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			// Recovers the extension record that PopulateExtensionsInstalledList attached to the
			// clicked button.
			AppExtInfoType appExInfo = (AppExtInfoType)((Button)sender).DataContext;

			try
			{
				// The two checks are independent: a record matching neither base class opens
				// nothing, and one matching both opens both screens.
				if (appExInfo.AppExtBaseClassName.Equals(_sharedSettings.TokenAppExtBase))
				{
					//This application name/and Class name will be used to instantiate the right object at runtime.		
					var tokenExt = AppExtensionFactory.CreateTokenAppExtension(appExInfo.AssemblyName, appExInfo.AppExtClassName);

					// Show is modeless, so the handler returns at once while the window stays
					// open.
					Bridge.Extensions.ExtensionControlLibrary.AppExtensionConfigWindow exConfigWindow = new Bridge.Extensions.ExtensionControlLibrary.AppExtensionConfigWindow(tokenExt.ConfigManager);
					exConfigWindow.Show();
				}

				//Local App Extensions Configuration screen is loaded in this  way because all Local App Extension are of the same type we're required to Inherit
				if (appExInfo.AppExtBaseClassName.Equals(_sharedSettings.LocalAppExtBase))
				{
					//This application name/and Class name will be used to instantiate the right object at runtime.
					var localAppExt = AppExtensionFactory.CreateLocalAppExtension(appExInfo.AssemblyName, appExInfo.AppExtClassName, SharedConfigSettings, ExtensionRuntimeContext);

					//The request for configuration will be delegated to the correct Local App Extension with the 
					//The needed configuration structure already in place.
					localAppExt.Configure();
				}
			}
			catch (Exception exc)
			{
				var errMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);


				_Logger.Error(errMsg);
			}
		}

		public void PopulateExtensionsInstalledList()
		{
			string msg = string.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
			_Logger.Info(msg);

			try
			{

				// Without settings there is no search pattern, so the cache is left as it was.
				if (_sharedSettings != null)
				{
					if (_appExtensionDict == null)
					{
						_appExtensionDict = _appExtInfo.GetInstalledExtensionsInfo(_sharedSettings.AppExtSearchPattern);
					}
				}
				else
				{
					msg = "This Extension Setting User Control's Shared Setting object is null.";
					_Logger.Warn(msg);
				}


				// On a null or empty result the buttons already shown are left in place.
				if (_appExtensionDict != null && _appExtensionDict.Count > 0)
				{
					// Clearing first keeps a repeated call from adding a second set of buttons.
					wpExtensions.Children.Clear();

					foreach (var item in _appExtensionDict)
					{
						AppExtInfoType extInfo = item.Value;

						Button extButton = new Button();
						// FindResource throws when the style key cannot be found, and the catch
						// below logs it.
						var buttonStyle = this.FindResource("ExtraLargeButtonStyle") as System.Windows.Style;
						extButton.Style = buttonStyle;
						// Dots are removed because WPF element names cannot contain them, so
						// assembly "My.Ext.Token" gives "btn_MyExtToken".
						extButton.Name = string.Format("btn_{0}", extInfo.AssemblyName.Replace(".", ""));
						// All buttons share one handler; the DataContext set next is what tells
						// the clicks apart.
						extButton.Click += new System.Windows.RoutedEventHandler(this.btnConfigureAppExtension_Click);
						extButton.DataContext = extInfo;
						extButton.Content = extInfo.TitleName;

						wpExtensions.Children.Add(extButton);
					}
				}
				else
				{
					msg = "Unable to populate the list of Installed Application Extensions.";
					_Logger.Warn(msg);
				}
			}
			catch (Exception exc)
			{
				var errMsg = string.Format("{0}.{1} exception: {2}-{3}", MethodInfo.GetCurrentMethod().ReflectedType.Name,
					MethodInfo.GetCurrentMethod().Name, exc.Source, exc.Message);


				_Logger.Error(errMsg);
			}
		}
	}
}
