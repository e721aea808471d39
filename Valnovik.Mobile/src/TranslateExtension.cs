using System;
using Valnovik.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valnovik.Mobile
{
    /// <summary>
    /// Gives the Strings entry named Key in Strings.Culture, as {local:Translate Key=X} or
    /// {local:Translate X}.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Key == null ? string.Empty : Strings.ResourceManager.GetString(Key, Strings.Culture);
        }
    }
}
