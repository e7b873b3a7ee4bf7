using System.Windows;
using System.Windows.Controls;
using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Shows the profile given as DataContext in a ucConfigProfile that is read-only.
    /// </summary>
    public partial class ucReadOnlyConfigProfile : UserControl
    {
        public ucReadOnlyConfigProfile()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.ucConfigProfile.CurrentProfile = e.NewValue as ConfigProfileBase;
            this.ucConfigProfile.InitializeProfile();
            // InitializeProfile shows the pickers of a device profile again, so the lock is put
            // back on.
            this.ucConfigProfile.IsReadOnly = true;
        }
    }
}
