/*
 * A WPF user control whose code only loads its XAML-declared layout in the constructor; everything
 * it shows comes from that markup.
 */
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;

using RENVAREX.EvveTix.BridgeShared.SendToRev;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucFilestoSend.xaml
    /// </summary>
    public partial class ucFilestoSend : UserControl
    {
        public ucFilestoSend()
        {

            InitializeComponent();
        }

    }
}
