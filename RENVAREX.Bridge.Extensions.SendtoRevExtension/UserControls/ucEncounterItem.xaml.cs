using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using log4net;
using log4net.Config;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucEncounterItem.xaml
    /// </summary>
    public partial class ucEncounterItem : UserControl
    {
        /// <summary>
        /// Control for one queued file: the button opens it, tbName holds the name it is sent
        /// under, and tbNotes holds notes.
        /// </summary>
        public ucEncounterItem()
        {
            InitializeComponent();
        }
        static ILog _Logger = LogManager.GetLogger(typeof(ucEncounterItem).Name);

        /// <summary>
        /// The file only opens if it still exists, so a moved or deleted file is ignored.
        /// </summary>
        private void btnFullFilename_Click(object sender, RoutedEventArgs e)
        {
            var fileItem = this.DataContext as RENVAREX.EvveTix.BridgeShared.SendToRevUploadables.EncounterFileItem;

            if (fileItem != null && File.Exists(fileItem.FullFilename))
            {
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = fileItem.FullFilename;
                // Shell execute opens the file in the program associated with its extension. With
                // no associated program Start throws; that is logged, not rethrown.
                startInfo.UseShellExecute = true;
                try
                {
                    Process.Start(startInfo);
                }
                catch (System.Exception ex)
                {
                    _Logger.Error(string.Format("Unable to open file {0}: {1}", fileItem.FullFilename, ex.Message));
                }
            }
        }

        /// <summary>
        /// Compares the typed name's extension with the original file's and shows the warning label
        /// when they differ; "report.PDF" against ".pdf" counts as changed.
        /// </summary>
        private void ExtensionCheck()
        {
            if (Path.GetExtension(tbName.Text) != Path.GetExtension(((RENVAREX.EvveTix.BridgeShared.SendToRevUploadables.EncounterFileItem)this.DataContext).FullFilename))
            {
                lbExtensionChange.Visibility = Visibility.Visible;
            }
            else
            {
                lbExtensionChange.Visibility = Visibility.Hidden;
            }
        }

        private void tbName_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        { 
            ExtensionCheck();
        }

        private void tbName_LostFocus(object sender, RoutedEventArgs e)
        {
            // With "report.pdf" typed as "report", the original ".pdf" is put back, giving
            // "report.pdf".
            if (string.IsNullOrEmpty(Path.GetExtension(tbName.Text)))//Removed the extension name so we are going to put the original back on.
            {
                tbName.Text = Path.ChangeExtension(tbName.Text, Path.GetExtension(((RENVAREX.EvveTix.BridgeShared.SendToRevUploadables.EncounterFileItem)this.DataContext).FullFilename));
                ExtensionCheck();
            }
            // This runs after the extension step, so an emptied box gets the full original file
            // name.
            if (string.IsNullOrEmpty(tbName.Text))//They removed all name and extension, put the original file name back
            {
                tbName.Text = Path.GetFileName(((RENVAREX.EvveTix.BridgeShared.SendToRevUploadables.EncounterFileItem)this.DataContext).FullFilename);
                ExtensionCheck();
            }
        }

    }
}
