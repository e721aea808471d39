namespace Valnovik.Mobile.Views
{
	/// <summary>
	/// The app's map, given its own type so platform renderers can customise it.
	/// </summary>
	public class CustomMap : Xamarin.Forms.Maps.Map
	{
	}
}
