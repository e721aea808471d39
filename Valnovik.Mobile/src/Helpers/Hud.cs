/*
 * Shows and hides the platform progress HUD from any thread. It resolves IHud through
 * DependencyService on each call and moves the call onto the main thread when needed. Three
 * wrappers drive it. One is a bindable object that follows a bound boolean. The other two are
 * disposable helpers that show the HUD when constructed and dismiss it on Dispose, and one of
 * these does so only when its condition is true.
 */
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;

namespace Valnovik.Mobile.Helpers
{
    public static class Hud
    {
        public static void Show(string message = null)
        {
            var service = DependencyService.Get<IHud>();
            // Platform UI must be touched on the main thread, so off-thread calls are queued there
            // and return before the HUD appears.
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(() => service.ShowProgess(message));
            }
            else
            {
                service.ShowProgess(message);
            }
        }

        public static void Dismiss()
        {
            var service = DependencyService.Get<IHud>();
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(() => service.Dismiss());
            }
            else
            {
                service.Dismiss();
            }
        }

		public static void SetOptions(HudOptions options)
		{
			// Unlike Show and Dismiss, this calls the service on the caller's thread.
			var service = DependencyService.Get<IHud>();
			service.SetOptions(options);
		}
	}

    public class BindableHud : BindableObject
    {
        /// <summary>
        /// Defaults to false, and the change callback runs only when the value changes, so a
        /// binding that starts false never calls Dismiss.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableHud), false, BindingMode.OneWay, propertyChanged: OnIsVisibleChanged);

        public string Message { get; }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public BindableHud(object bindingContext, string path, string message = null)
        {
            BindingContext = bindingContext;
            // IsVisible follows the property at path on the given context, showing the HUD with
            // Message whenever it turns true.
            this.SetBinding(IsVisibleProperty, path);
            Message = message;
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
            {
                Hud.Show(((BindableHud)bindable).Message);
            }
            else
            {
                Hud.Dismiss();
            }
        }
    }

    public class HudHelper : System.IDisposable
    {
        public HudHelper(string message = null)
        {
            Hud.Show(message);
        }

        public void Dispose()
        {
            Hud.Dismiss();
        }
    }

    public class ConditionalHudHelper : System.IDisposable
    {
        private readonly bool _condition;

        public ConditionalHudHelper(bool condition, string message = null)
        {
            if (condition)
            {
                Hud.Show(message);
            }

            _condition = condition;
        }

        public void Dispose()
        {
            if (_condition)
            {
                Hud.Dismiss();
            }
        }
    }
}
