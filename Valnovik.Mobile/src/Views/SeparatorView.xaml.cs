/*
 * A BoxView subclass whose constructor applies its XAML definition through InitializeComponent.
 */
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
    public partial class SeparatorView : BoxView
    {
        public SeparatorView ()
        {
            InitializeComponent ();
        }
    }
}
