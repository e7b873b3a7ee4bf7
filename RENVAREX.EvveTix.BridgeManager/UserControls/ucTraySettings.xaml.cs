using log4net;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace RENVAREX.EvveTix.BridgeManager.UserControls
{
	/// <summary>
	/// Interaction logic for ucTraySettings.xaml. The check boxes are bound to the four Display*
	/// settings of the SharedConfigSettings the settings window sets as DataContext.
	/// </summary>
	public partial class ucTraySettings : UserControl
	{
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucTraySettings).Name);

		public ucTraySettings()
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
	}
}
