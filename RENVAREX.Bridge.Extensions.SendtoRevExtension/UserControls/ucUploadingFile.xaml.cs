/*
 * Code-behind for a WPF control shown while a file uploads; it only logs its construction and
 * builds the XAML-defined content, with no state or logic of its own.
 */
using log4net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucUploadingFile.xaml
    /// </summary>
    public partial class ucUploadingFile : UserControl
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucUploadingFile).Name);

        public ucUploadingFile()
        {
            string msgInfo = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msgInfo);

            InitializeComponent();
        }

    }
}
