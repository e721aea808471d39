/*
 * Base child view of a membership detail page that holds a typed view model and frees it when the
 * parent page signals it is disappearing, not through the view's own lifecycle hooks.
 */
using System;
using Valnovik.Mobile.Pages;
using Valnovik.Mobile.Types;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
    public class MembershipDetailChildView<TViewModel> : ContentView, IViewLifeCycle
        where TViewModel : MembershipDetailChildViewModel
    {
        protected TViewModel ViewModel { get; set; }

        public MembershipDetailChildView()
        {
            MessagingCenter.Subscribe<MembershipDetailPage>(this, Messaging.PageDisappearing, OnParentPageDisappearing);
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        private void OnParentPageDisappearing(MembershipDetailPage page)
        {
            // Unsubscribing first stops a later disappearing message from reaching this view and
            // repeating the cleanup and release.
            MessagingCenter.Unsubscribe<MembershipDetailPage>(this, Messaging.PageDisappearing);

            ViewModel.CleanUp();

            DependencyContainer.Release(ViewModel);
        }
    }
}
