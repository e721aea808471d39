/*
 * Base for view models that show local data first and then fetch from the network. InitializeAsync
 * loads once, running LoadLocalAsync and then LoadRemoteAsync inside a busy scope, each on a
 * background thread wrapped in Run helpers. InvalidateAsync clears the loaded flag and reloads
 * only if the handler reports the page active. RefreshCommand reruns only the remote load and
 * raises IsRefreshing and IsNetworkBusy while it runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Valnovik.Mobile.Helpers;
using Xamarin.Forms;
using Valnovik.Mobile.Types;

namespace Valnovik.Mobile.ViewModels
{
    public abstract class RemoteViewModel : BaseViewModel
    {
        public static readonly BindableProperty IsEmptyProperty =
            BindableProperty.Create(
                propertyName: nameof(IsEmpty),
                returnType: typeof (bool),
                declaringType: typeof(RemoteViewModel),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        public bool IsEmpty
        {
            get { return (bool) GetValue(IsEmptyProperty); }
            set { SetValue(IsEmptyProperty, value); }
        }

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(
                nameof(IsRefreshing),
                typeof (bool),
                typeof (RemoteViewModel),
                default(bool),
                BindingMode.OneWay);

        public bool IsRefreshing
        {
            get { return (bool) GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return new Command(async () => await RefreshAsync()); }
        }

        protected bool IsInitialized { get; private set; }

        protected RemoteViewModel(IViewModelHandler handler)
            : base(handler)
        {
        }

        public async Task InitializeAsync()
        {
            if (IsInitialized)
                return;

            // Set before the first await, so a second call made while loading is still in progress
            // returns at once instead of loading twice.
            IsInitialized = true;

            // Always load local data first
            // This should also handle setting our IsEmpty flag
            await Task.Run(async () => await Run.SafelyAndSilentlyAsync(LoadLocalAsync));
            
            // IsEmpty is read here, after the local load, so the scope receives whether local data
            // was found.
            using (new BusyScope(this, IsEmpty, true))
            {
                // Load remote data (all network io and silent)
                await Task.Run(async () => await Run.SafelyAndSilentlyAsync(LoadRemoteAsync));
            }
        }

        public async Task InvalidateAsync()
        {
            // Clearing the flag lets the next InitializeAsync reload; when the page is inactive,
            // nothing reloads until InitializeAsync is called again.
            IsInitialized = false;
            
            if (Handler.IsActive)
                await InitializeAsync();
        }
        
        /// <summary>
        /// Uses Run.SafelyAsync rather than the silent variant that InitializeAsync uses.
        /// </summary>
        private async Task RefreshAsync()
        {
            // The first lambda sets both flags and the second clears them; the using block
            // disposes the scope whether or not the load completes normally.
            using (new Scope(() => IsRefreshing = IsNetworkBusy = true, () => IsRefreshing = IsNetworkBusy = false))
            {
                // Load remote data (all network io)
                await Task.Run(async () => await Run.SafelyAsync(LoadRemoteAsync));
            }
        }

        protected abstract Task LoadLocalAsync();
        protected abstract Task LoadRemoteAsync();
    }
}
