/*
 * Creates the user control and loads its layout from the paired XAML markup, with no extra logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucGeneralProfileDetails.xaml
    /// </summary>
    public partial class ucGeneralProfileDetails : UserControl
    {
        public ucGeneralProfileDetails()
        {
            // Named elements from the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
