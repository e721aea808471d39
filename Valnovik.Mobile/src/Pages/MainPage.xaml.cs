/*
 * Builds the app's shell, with a menu as master and a navigation stack rooted at the memberships
 * page as detail. The menu swipe gesture is off while pages sit above the root and comes back once
 * only the root remains. Any modal push closes the menu.
 */
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

namespace Valnovik.Mobile.Pages
{
    public partial class MainPage : MasterDetailPage
    {
        #region Constructors

        public MainPage()
        {
            InitializeComponent();
            // Xamarin.Forms requires the master page to have a title.
            Master = new MenuPage() { Title = "unused" };

            if (Device.RuntimePlatform == Device.iOS)
            {
                Master.Icon = "Hamburger";
            }

            var navigationPage = new NavigationPage(new MembershipsPage());
            navigationPage.Pushed += OnPagePushed;
            navigationPage.Popped += OnPagePopped;
            Detail = navigationPage;

            Hud.SetOptions( new HudOptions
            {
                Style = HudStyle.Dark,
                MaskType = HudMaskType.Clear
            } );

            App.Current.ModalPushed += OnModalPushed;
        }

        private void OnPagePushed( object sender, NavigationEventArgs e )
        {
            IsGestureEnabled = false;
        }

        private void OnPagePopped( object sender, NavigationEventArgs e )
        {
            // A count of one means only the root page remains.
            if( Detail.Navigation.NavigationStack.Count == 1 )
            {
                IsGestureEnabled = true;
            }
        }

        private void OnModalPushed( object sender, ModalPushedEventArgs e )
        {
            IsPresented = false;
        } 
        #endregion
    }
}
