/*
 * Lists notifications through a NotificationsViewModel that DependencyContainer builds. The view
 * model is initialized each time the page appears, and rows are deleted from their context action.
 * The finalizer hands the view model back for release.
 */
using System;
using Xamarin.Forms;
using Valnovik.Mobile.ViewModels;

namespace Valnovik.Mobile.Pages
{
    public partial class NotificationsPage : ContentPage
    {
        private readonly NotificationsViewModel _viewModel;

        public NotificationsPage()
        {
            InitializeComponent();
            // The anonymous object's handler property fills the view model's constructor parameter
            // named handler.
            _viewModel = DependencyContainer.Get<NotificationsViewModel>(new { handler = new PageViewModelHandler(this) });
            BindingContext = _viewModel;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        ~NotificationsPage()
        {
            // Runs when the page is collected. Disposing the view model cancels any requests it
            // still has open.
            DependencyContainer.Release(_viewModel);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // InitializeAsync is called on every appearance, not only the first.
            await _viewModel.InitializeAsync();
        }

        async void OnDeleteClicked(object sender, EventArgs e)
        {
            // The context action carries its row's item, so the right row is deleted even with
            // recycled cells.
            var item = (NotificationItemViewModel)((MenuItem)sender).CommandParameter;
            await _viewModel.DeleteItemAsync(item);
        }
    }
}
