/*
 * Base for the view models. IsBusy and IsNetworkBusy are bindable, and each change is forwarded to
 * the handler that the subclass passes in; InvokeDisplayAlert goes through the same handler. Each
 * instance owns a CancellationTokenSource whose token its requests use. Dispose cancels that
 * source, and DependencyContainer.Release calls it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valnovik.Mobile.Types;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    /// <summary>
    /// Passes busy changes and alerts to its handler. Its token cancels the requests it started
    /// once the view model is released.
    /// </summary>
    public abstract class BaseViewModel : BindableObject, ICancellationTokenSource, IDisposable
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(BaseViewModel), false,
                propertyChanged: (b, o, n) => ((BaseViewModel)b).Handler.OnBusyChanged((bool)n));

        public static readonly BindableProperty IsNetworkBusyProperty =
            BindableProperty.Create(nameof(IsNetworkBusy), typeof(bool), typeof(BaseViewModel), false,
                propertyChanged: (b, o, n) => ((BaseViewModel)b).Handler.OnNetworkBusyChanged((bool)n));

        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        protected IViewModelHandler Handler { get; }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public bool IsNetworkBusy
        {
            get { return (bool)GetValue(IsNetworkBusyProperty); }
            set { SetValue(IsNetworkBusyProperty, value); }
        }

        protected BaseViewModel(IViewModelHandler handler)
        {
            Handler = handler;
        }

        /// <summary>
        /// Pass this token to requests; after Dispose it reports cancellation.
        /// </summary>
        public CancellationToken GetCancellationToken()
        {
            return _cancellationTokenSource.Token;
        }

        protected Task InvokeDisplayAlert(string title, string message, string cancel = null)
        {
            return Handler.DisplayAlert(title, message, cancel);
        }

        public void Dispose()
        {
            // Only cancels. Requests given the token after this point see it already cancelled.
            _cancellationTokenSource.Cancel();
        }
    }
}
