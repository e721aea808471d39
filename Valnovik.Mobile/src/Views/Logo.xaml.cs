/*
 * An image control initialized from its compiled XAML, publishing a 0.25 corner-radius ratio.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Logo : Image
	{
		public const float CornerRadiusRatio = 0.25f;

		public Logo()
		{
			InitializeComponent();
		}

	}
}
