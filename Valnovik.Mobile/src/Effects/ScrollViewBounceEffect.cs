/*
 * Lets shared UI attach the platform effect registered under the ID passed to RoutingEffect.
 */
using Xamarin.Forms;

namespace Valnovik.Mobile.Effects
{
	public class ScrollViewBounceEffect : RoutingEffect
	{
		public ScrollViewBounceEffect() : base("Valnovik.ScrollViewBounceEffect") { }
	}
}
