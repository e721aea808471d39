using Xamarin.Forms;

namespace Valnovik.Mobile.Views
{
	/// <summary>
	/// An image drawn blurred; the blur itself is applied by the platform renderers.
	/// </summary>
	public class BlurredImage : Image
	{
	}
}
