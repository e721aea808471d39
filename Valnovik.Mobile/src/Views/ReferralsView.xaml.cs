/*
 * Runs a two-step referral screen. A button opens a modal contact picker that receives the view
 * model's Friends collection. The view watches that collection instead of the picker, so every
 * change restyles the button and turns step 2 on or off. Sending is handed to the view model. A
 * BindableHud follows the view model's IsBusy property, and metrics events record taps, choices,
 * cancels and sends.
 */
using System;
using System.Collections.Specialized;
using Humanizer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Resources;
using Valnovik.Mobile.Services;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferralsView : MembershipDetailChildView<ReferralsViewModel>
    {
        readonly BindableHud _hud;

        public ReferralsView(MembershipData membership)
        {
            InitializeComponent();
            ViewModel = DependencyContainer.Get<ReferralsViewModel>(
                new TypedParameter<MembershipData>(membership));
            ViewModel.Friends.CollectionChanged += OnFriendsChanged;
            BindingContext = ViewModel;
            _hud = new BindableHud(ViewModel, "IsBusy");

            // Step 2 starts disabled and at half opacity until the Friends collection holds at
            // least one contact.
            EnableStep2 (false);
        }

        void OnFriendsChanged (object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every change to Friends, whatever changed it, so the UI is rebuilt from the
            // current count.
            int count = ViewModel.Friends.Count;
            if (count == 0)
            {
                // Clearing Style puts the button back to its default look, undoing the inverted
                // style set when friends exist.
                ChooseFriends.Style = null;
                ChooseFriends.Text = Strings.Referrals_ChooseFriends;
                EnableStep2(false);
            } else
            {
                ChooseFriends.Style = App.Current.Resources["InvertedButtonStyle"] as Style;
                // With count 3, ToQuantity writes the number before a plural form of the friend
                // word, and the result fills the format string.
                ChooseFriends.Text = string.Format(Strings.Referrals_FriendCountFormat, Strings.Referrals_Friend.ToQuantity(count));

                // Scrolling to the send button and enabling step 2 both wait 500 ms and then run
                // on the main thread.
                DeviceHelper.BeginInvokeOnMainThreadDelayed(() =>
                {
                    // Assumes this view sits inside a ScrollView; without one the ancestor lookup
                    // returns null and this call throws.
                    this.GetFirstAncestorOfType<ScrollView>().ScrollToAsync(SendButton, ScrollToPosition.Start, true);
                    EnableStep2(true);
                }, 500);
            }
        }

        void EnableStep2 (bool enable)
        {
            Step2.IsEnabled = enable;
            // The fade takes 250 ms, and the opacity goes to 0.5 while disabled.
            Step2.FadeTo(enable ? 1 : 0.5, 250);
        }

        public void OnChooseFriends (object sender, EventArgs e)
        {
            // If we don't have permission to read the address book, display a message and bail
            var contacts = DependencyService.Get<IContacts>();
            if (contacts.PermissionStatus == ContactPermissionStatus.Denied)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Strings.Alert_Title_Generic, 
                    Strings.Error_ContactsNotAccessible, Strings.Common_OK);
                return;
            }

            // The picker gets the view model's Friends collection, so contacts chosen earlier come
            // in with it.
            var picker = new ContactPickerPage(ViewModel.Friends)
            {
                Title = Strings.Referrals_ContactPickerTitle,
                DoneAction = OnFriendsChosen,
                CanceledAction = OnPickerCanceled
            };

            Navigation.PushModalAsync(picker.AsNavigationModal());

            Metrics.ReportEvent("Referrals: tapped Choose Friends");
        }

        void OnFriendsChosen (System.Collections.Generic.IReadOnlyCollection<Contact> friends)
        {
            // The modal is closed before the selection goes to the view model.
            Navigation.PopModalAsync();
            ViewModel.OnFriendsChosen(friends);

            Metrics.ReportEvent("Referrals: chose friends", new System.Collections.Generic.Dictionary<string, string>
            {
                { "MerchantId", ViewModel.Membership.MerchantId.ToString() },
                { "Count", friends.Count.ToString() }
            });
        }

        void OnPickerCanceled ()
        {
            Navigation.PopModalAsync();
            Metrics.ReportEvent("Referrals: cancelled choosing friends");
        }

        public async void OnSend (object sender, EventArgs e)
        {
            // The count is read before sending, so the metric shows the number at the moment of
            // the tap even if sending changes the list.
            var numFriends = ViewModel.Friends.Count;
            await ViewModel.SendReferralsAsync();

            Metrics.ReportEvent("Referrals: sent", new System.Collections.Generic.Dictionary<string, string>
            {
                { "FriendCount", numFriends.ToString() }
            });
        }
    }
}
