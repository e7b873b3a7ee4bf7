/*
 * Code-behind for a filter-rule panel that works on whatever ConfigProfileBase is its DataContext.
 * The constructor binds the profile's FilterRules to the list, and the filter button opens a
 * modeless FilterBuilder on that same profile.
 */
using System.Windows.Controls;

using log4net;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucConfigProfileBase.xaml
    /// </summary>
    public partial class ucConfigProfileBase : System.Windows.Controls.UserControl
    {
        public ucConfigProfileBase()
        {
            InitializeComponent();
            // Only a DataContext already present once InitializeComponent has run is seen here;
            // this constructor does not see one set later.
            if (this.DataContext != null)
            {
                RENVAREX.EvveTix.BridgeShared.DorriTor.ConfigProfileBase profile = this.DataContext as RENVAREX.EvveTix.BridgeShared.DorriTor.ConfigProfileBase;
                this.lstvwFilterRules.ItemsSource = profile.FilterRules;
            }
            return;
        }

        private void btnFilterRules_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                FilterBuilder filterBuilder = new FilterBuilder(this.DataContext as RENVAREX.EvveTix.BridgeShared.DorriTor.ConfigProfileBase);
                filterBuilder.Show();
            }
        }
    }
}
