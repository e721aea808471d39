using Xamarin.Forms;

namespace Valnovik.Mobile.Extensions
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Walks up the Parent chain; null when no ancestor is a T.
        /// </summary>
        public static T GetFirstAncestorOfType<T>(this Element element) where T : Element
        {
            var parent = element.Parent;

            while (parent != null && !(parent is T))
            {
                parent = parent.Parent;
            }

            return (T)parent;
        }
    }
}
