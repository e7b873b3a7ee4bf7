using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;

using log4net;

using RENVAREX.EvveTix.BridgeShared.SendToRev;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucFileWorkFlowItem.xaml
    /// </summary>
    public partial class ucFileWorkFlowItem : UserControl
    {
        /// <summary>
        /// Assigned only through the FileWorkFlowItem property; null until a caller sets it.
        /// </summary>
        FileWorkFlowItem _fileWFItem;
        FileInfo _fileInfo;

        

        /// <summary>
        /// Gets/sets the value of the FileWorkFlowItem property
        /// </summary>
        public FileWorkFlowItem FileWorkFlowItem
        {
            get => _fileWFItem;
            set => _fileWFItem = value;
        }

        private static readonly ILog _Logger =
            log4net.LogManager.GetLogger(typeof(ucFileWorkFlowItem).Name);

        public ucFileWorkFlowItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing while no FileWorkFlowItem is assigned, so the link is inert until the
        /// property is set.
        /// </summary>
        private void hlFullFilename_Click(object sender, RoutedEventArgs e)
        {
            if (_fileWFItem != null)
            {
                // The path goes to the shell, which opens the file with its associated program. A
                // missing file or unknown extension makes Start throw; that is logged, not
                // rethrown.
                var startInfo = new ProcessStartInfo(_fileWFItem.FullFilename);
                var startProcess = new Process();

                startProcess.StartInfo = startInfo;
                try
                {
                    startProcess.Start();
                }
                catch (System.Exception ex)
                {
                    _Logger.Error(string.Format("Unable to open file {0}: {1}", _fileWFItem.FullFilename, ex.Message));
                }
            }
        }
    }
}
