/*
 * Runs a three-step sign-in flow (phone number, verification code, profile) as child pages of a
 * MultiPage, showing one step at a time through CurrentPage. Button handlers call the view model,
 * and the view model's events move CurrentPage to the next step. Each page change fades the old
 * page out and the new one in. The completion callback runs when the profile is either set or
 * skipped.
 */
using System;
using Valnovik.Mobile.Helpers;
using Valnovik.Mobile.PlatformServices;
using Valnovik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : MultiPage<ContentPage>
    {
        private readonly LoginViewModel _viewModel;
        private readonly Action _complete;

        public LoginPage(Action complete)
        {
            InitializeComponent();
            Hud.SetOptions(new HudOptions { Style = HudStyle.Dark, MaskType = HudMaskType.Clear });

            _complete = complete;

            // The view model is resolved with a PageViewModelHandler around this page, and the
            // three event subscriptions below are what advance the flow.
            _viewModel = DependencyContainer.Get<LoginViewModel>(new TypedParameter<PageViewModelHandler>(new PageViewModelHandler(this)));
            _viewModel.VerificationCodeRequested += OnVerificationCodeRequested;
            _viewModel.VerificationCodeValidated += OnVerificationCodeValidated;
            _viewModel.UserProfileSet += OnUserProfileSet;

            // Start at the phone-number step.
            CurrentPage = PhoneNumberPage;
            BindingContext = _viewModel;
        }

        /// <summary>
        /// The finalizer releases the container-resolved view model only when the garbage collector
        /// finalizes this page, so there is no fixed time for it.
        /// </summary>
        ~LoginPage()
        {
            DependencyContainer.Release(_viewModel);
        }

        /// <summary>
        /// The caller does not wait for this async void method, so the new page is assigned while
        /// the old one fades out over 250 ms. The old page is hidden once that fade ends, and
        /// BackgroundPage is never faded.
        /// </summary>
        protected override async void OnPropertyChanging(string propertyName = null)
        {
            if (propertyName == nameof(CurrentPage) && CurrentPage != null && CurrentPage != BackgroundPage)
            {
                ContentPage page = CurrentPage;
                await page.FadeTo(0, 250, Easing.SpringOut);
                page.IsVisible = false;
            }

            base.OnPropertyChanging(propertyName);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(CurrentPage))
            {
                // The incoming page may have been hidden by an earlier fade-out, so it is made
                // visible again before fading in.
                CurrentPage.IsVisible = true;
                CurrentPage.FadeTo(1, 250, Easing.SpringIn);
            }

            base.OnPropertyChanged(propertyName);
        }

        protected override ContentPage CreateDefault(object item)
        {
            return new ContentPage();
        }

        private async void RequestVerificationCode(object sender, EventArgs e)
        {
            // The button stays disabled for the whole awaited request, so repeated taps cannot
            // send overlapping requests.
            using (new Scope(() => { PhoneNumberContinueButton.IsEnabled = false; }, () => { PhoneNumberContinueButton.IsEnabled = true; }))
            {
                await _viewModel.RequestVerificationCode();
            }
        }

        /// <summary>
        /// This makes the same view model call as the first request, for resending from the code
        /// step.
        /// </summary>
        private async void RequestNewVerificationCode(object sender, EventArgs e)
        {
            using (new Scope(() => { RequestCodeButton.IsEnabled = false; }, () => { RequestCodeButton.IsEnabled = true; }))
            {
                await _viewModel.RequestVerificationCode();
            }
        }

        private void ChangePhoneNumber(object sender, EventArgs e)
        {
            CurrentPage = PhoneNumberPage;
        }

        private void OnVerificationCodeRequested(object sender, EventArgs e)
        {
            CurrentPage = VerificationCodePage;
        }

        private async void ValidateVerificationCode(object sender, EventArgs e)
        {
            using (new Scope(() => { VerificationCodeContinueButton.IsEnabled = false; }, () => { VerificationCodeContinueButton.IsEnabled = true; }))
            {
                await _viewModel.ValidateVerificationCode();
            }
        }

        private void OnVerificationCodeValidated(object sender, EventArgs e)
        {
            CurrentPage = ProfilePage;
        }

        /// <summary>
        /// Skipping finishes the flow without calling SetUserProfile.
        /// </summary>
        private void SkipUserProfile(object sender, EventArgs e)
        {
            _complete?.Invoke();
        }

        private async void SetUserProfile(object sender, EventArgs e)
        {
            using (new Scope(() => { FinishButton.IsEnabled = false; }, () => { FinishButton.IsEnabled = true; }))
            {
                await _viewModel.SetUserProfile();
            }
        }

        /// <summary>
        /// Completion waits for the view model's event rather than for the button handler to
        /// return.
        /// </summary>
        private void OnUserProfileSet(object sender, EventArgs e)
        {
            _complete?.Invoke();
        }
    }
}
