/*
 * Grid view that builds its XAML layout, then binds it to the supplied view model.
 */
using Xamarin.Forms;
using Valnovik.Mobile.ViewModels;

namespace Valnovik.Mobile.Views
{
    public partial class RewardItemView : Grid
    {
        public RewardItemView(RewardItemViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
        }
    }
}
