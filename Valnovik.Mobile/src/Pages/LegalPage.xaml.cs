/*
 * Code-behind for a Xamarin.Forms page whose content is defined in XAML.
 */
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
    public partial class LegalPage : ContentPage
    {
        public LegalPage()
        {
            // Builds the XAML layout; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
