using System.Linq;
using Valnovik.Mobile.Components;
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// Lists a membership's events by start date, rebuilt whenever the membership data changes.
    /// </summary>
    public sealed class EventsViewModel : MembershipDetailChildViewModel
    {
        public static readonly BindableProperty IsEmptyProperty =
            BindableProperty.Create(
                nameof(IsEmpty),
                typeof (bool),
                typeof (EventsViewModel),
                default(bool),
                BindingMode.OneWay);

        public bool IsEmpty
        {
            get { return (bool) GetValue(IsEmptyProperty); }
            set { SetValue(IsEmptyProperty, value); }
        }

        public ObservableCollectionEx<EventItemViewModel> Events { get; }

        public EventsViewModel(MembershipData membership)
            : base(membership)
        {
            Events = new ObservableCollectionEx<EventItemViewModel>();

            // Called here so the first render already has events without waiting for an update.
            OnMembershipUpdated(membership);
        }

        protected override void OnMembershipUpdated(MembershipData membership)
        {
            var events = membership
                .Events
                .OrderBy(m => m.StartDate)
                .Select(m => new EventItemViewModel(m))
                .ToList();

            Events.Replace(events);

            IsEmpty = !Events.Any();
        }
    }
}
