using System;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Extensions;
using Xamarin.Forms.Maps;
using System.Collections.Specialized;

namespace Valnovik.Mobile.Views
{
    public partial class InfoView : MembershipDetailChildView<InfoViewModel>
    {
        public InfoView(MembershipData membership)
        {
            InitializeComponent();

            ViewModel = DependencyContainer.Get<InfoViewModel>(
                new TypedParameter<MembershipData>(membership));

            BindingContext = ViewModel;

            // Any change to Locations, of any kind, rebuilds both the pins and the list below.
            ViewModel.Locations.CollectionChanged += OnLocationsChanged;

            Map.MoveToDefaultRegion();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            await ViewModel.InitializeAsync();
        }

        private void OnLocationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event arguments are ignored: both collections are cleared and rebuilt from the
            // whole of Locations, so pins and list rows always match the current items, at the
            // cost of redoing every entry on each change.
            Map.Pins.Clear();
            LocationsList.Children.Clear();
            foreach (LocationItemViewModel loc in ViewModel.Locations)
            {
                // A location without a position still gets a list row but no map pin.
                if (loc.Position != null)
                {
                    var pin = new Pin()
                    {
                        Label = loc.Address,
                        Position = new Position(loc.Position.Value.Latitude, loc.Position.Value.Longitude)
                    };

                    Map.Pins.Add(pin);
                }

                LocationsList.Children.Add(new LocationItemView(loc));
            }

            // Refit the map after the rebuild so the view covers the new pin set.
            Map.ZoomToFitPins(null);
        }
    }
}
