/*
 * Lets the user pick one profile from a combo box and shows it through data binding.
 * FilterandDisplayProfiles narrows SystemProfiles by profile type and content source and binds the
 * result to the combo box. A selection then becomes CurrentProfile and this control's DataContext.
 * SystemProfiles must be set before filtering; otherwise the call does nothing.
 */
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucSelectandDisplayProfile.xaml
    /// </summary>
    public partial class ucSelectandDisplayProfile : UserControl
    {
        public ucSelectandDisplayProfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A plain field with no change notification, so bindings do not see later changes.
        /// </summary>
        private bool _detailsExpanded = true;
        public bool DetailedExpanded
        {
            get
            {
                return _detailsExpanded;
            }

            set
            {
                _detailsExpanded = value;
            }
        }

        private string _profleListName = string.Empty;
        /// <summary>
        /// The setter writes the label directly, so the label changes only through this property.
        /// </summary>
        public string ProfileListName
        {
            get
            {
                return _profleListName;
            }

            set
            {
                _profleListName = value;
                lblProfileListLabel.Content = value;
            }
        }

        /// <summary>
        /// Assigning a new collection does not refilter; FilterandDisplayProfiles has to be called
        /// again.
        /// </summary>
        private ObservableCollection<ConfigProfileBase> _systemProfiles;
        public ObservableCollection<ConfigProfileBase> SystemProfiles
        {
            get
            {
                return _systemProfiles;
            }

            set
            {
                _systemProfiles = value;
            }
        }

        private ConfigProfileBase _currentProfile;
        public ConfigProfileBase CurrentProfile
        {
            get
            {
                return _currentProfile;
            }

            set
            {
                _currentProfile = value;
            }
        }

        public void FilterandDisplayProfiles(ProfileType profileType, ContentSourceType sourceType)
        {
            if (this.SystemProfiles != null)
            {
                // Where returns a lazy query without change notification, so profiles added to
                // SystemProfiles later are not shown until this method runs again.
                var list = this.SystemProfiles.Where(p => p.ProfileType == profileType && p.ContentSourceType == sourceType);
                cboxProfileList.DataContext = list;
            }
        }

        private void cboxProfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, CurrentProfile and DataContext keep the previous
            // profile.
            if (cboxProfileList.SelectedItem != null)
            {
                this.CurrentProfile = cboxProfileList.SelectedItem as ConfigProfileBase;
                this.DataContext = this.CurrentProfile;
            }
        }
    }
}
