/*
 * Shows one event as a grid bound to its view model; a tap pushes a detail page for that event
 * onto the navigation stack.
 */
using System;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventItemView : Grid
    {
        private readonly EventItemViewModel _viewModel;
        public EventItemView(EventItemViewModel viewModel)
        {
            InitializeComponent();

            // The view model is also kept in a field so OnTapped can read its Event.
            BindingContext = _viewModel = viewModel;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new EventDetailPage(_viewModel.Event));
        }
    }
}
