/*
 * A WPF window with no logic of its own in code: its constructor only builds the content declared
 * in the matching XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using System.ServiceModel;
using System.ServiceModel.Description;
using System.Runtime.Serialization.Json;

using log4net;
using log4net.Config;
using log4net.Repository;


using RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Interaction logic for SendToRevExplorer.xaml
    /// </summary>
    public partial class SendToRevExplorer : Window
    {
        public SendToRevExplorer()
        {
            // Elements named in the XAML stay null until this call has run, so any code touching
            // them must come after it.
            InitializeComponent();
        }

    }
}
