/*
 * Shows the user's memberships as a grouped list and sends taps, opened push notifications and the
 * add button to other pages. The constructor gets the view model from the dependency container,
 * passing a handler that wraps this page, and binds it. Loading starts once the page gets a
 * parent. Sub-item taps, header taps and push payloads all open a MembershipDetailPage through one
 * helper. The add button shows an action sheet and opens one of two search pages modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.ViewModels;
using Device = Xamarin.Forms.Device;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;
using Resource = Valnovik.Mobile.Resources;

namespace Valnovik.Mobile.Pages
{
    public partial class MembershipsPage
    {
        private readonly MembershipsViewModel _viewModel;

        public MembershipsPage()
        {
            InitializeComponent();
            _viewModel = DependencyContainer.Get<MembershipsViewModel>(new { handler = new PageViewModelHandler(this) });
            BindingContext = _viewModel;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SetGroupHeaderStyle(MembershipsList, GroupHeaderStyle.Grouped);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // InitializeAsync runs on a thread-pool task and is not awaited, so OnParentSet
            // returns at once. It runs again each time the parent is set.
            Task.Run(async () => await _viewModel.InitializeAsync());
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            var subItem = (MembershipSubItemViewModel)args.Item;
            MembershipItemViewModel viewModel;
            // Parent is a weak reference. If the item view model is gone, nothing is pushed, but
            // the metric below is still reported.
            if(subItem.Parent.TryGetTarget(out viewModel))
            {
                NavigateToMembershipDetailPage(viewModel, subItem.TargetTabIndex);
            }
            Metrics.ReportEvent("Memberships: item selected",
                                new Dictionary<string, string> { { "TargetTab", subItem.TargetTabIndex.ToString() } });

        }

        void OnHeaderTapped(object sender, EventArgs e)
        {
            // The header view's BindingContext is the group's item view model. No tab index is
            // passed, so the detail page opens on tab 0.
            var viewModel = (MembershipItemViewModel)((View)sender).BindingContext;
            NavigateToMembershipDetailPage(viewModel);
            Metrics.ReportEvent("Memberships: header selected");
        }

        private void NavigateToMembershipDetailPage(MembershipItemViewModel viewModel, int tabIndex = 0, bool refreshRemote = false)
        {
            // PushAsync is not awaited. The page title comes from the item's Name.
            Navigation.PushAsync(new MembershipDetailPage(viewModel.Membership, tabIndex, refreshRemote) { Title = viewModel.Name });
        }

        public void OnPushNotificationOpened(PushPayload payload)
        {
            // If no loaded membership has this Id, for example because loading has not finished,
            // the notification is dropped.
            var membership = _viewModel.Memberships.FirstOrDefault(m => m.Id == payload.AppId);
            if(membership == null)
            {
                return;
            }
            // Category is shifted to a zero-based tab, so a category of 2 opens tab 1. Passing
            // true asks the detail page to refresh from the remote source.
            var tabIndex = (int)payload.Category - 1;
            NavigateToMembershipDetailPage(membership, tabIndex, true);
        }

        async void OnAddMembershipClicked(object sender, EventArgs e)
        {
            var action = await DisplayActionSheet(Resource.Strings.Memberships_AddActionSheet_Title,
                                                  Resource.Strings.Common_Cancel,
                                                  null,
                                                  Resource.Strings.Memberships_AddActionSheet_Nearby,
                                                  Resource.Strings.Memberships_AddActionSheet_ByName
                                                 );
            Page pageToOpen;
            // Cancel or dismissing the sheet matches neither option and returns early.
            if(action == Resource.Strings.Memberships_AddActionSheet_Nearby)
            {
                Metrics.ReportEvent("Memberships: 'Search Nearby' selected");
                pageToOpen = new SearchNearbyPage();
            }
            else if(action == Resource.Strings.Memberships_AddActionSheet_ByName)
            {
                Metrics.ReportEvent("Memberships: 'Search By Name' selected");
                pageToOpen = new SearchByNamePage();
            }
            else
            {
                return;
            }
            // Wrapping the search page in a NavigationPage gives the modal its own navigation
            // stack.
            await Navigation.PushModalAsync(new NavigationPage(pageToOpen));
        }
    }
}
