/*
 * Shows a membership's events as one EventItemView per entry, and rebuilds them whenever the view
 * model's Events collection changes.
 */
using System.Collections.Specialized;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsView : MembershipDetailChildView<ViewModels.EventsViewModel>
    {
        public EventsView(MembershipData membership)
        {
            InitializeComponent();

            ViewModel = DependencyContainer.Get<ViewModels.EventsViewModel>(new { membership });
            // Subscribing before the first build means later changes also rebuild the list.
            ViewModel.Events.CollectionChanged += OnEventsChanged;
            BindingContext = ViewModel;
            UpdateEvents();
        }

        private void OnEventsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Queues the rebuild on the main thread, where the child views are changed.
            Device.BeginInvokeOnMainThread(UpdateEvents);
        }

        private void UpdateEvents()
        {
            // Every change, even a single add, clears and recreates all items.
            EventsList.Children.Clear();
            foreach (var eventViewModel in ViewModel.Events)
            {
                EventsList.Children.Add(new EventItemView(eventViewModel));
            }
        }
    }
}
