/*
 * Lets XAML look up a localized string by key in the AppResources resource set, returning null
 * when no key is given.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace XMusicsLyrics.MarkupExtensions
{
    /// <summary>
    /// Marking Text as the content property lets XAML pass the resource key without naming the
    /// property.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "XMusicsLyrics.Strings.AppResources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            // A new ResourceManager is built on every lookup. GetString returns null when the key
            // has no entry. The lookup uses CurrentCulture, not CurrentUICulture.
            var resourceManager = new ResourceManager(ResourceId, typeof(TranslateExtension).Assembly);

            return resourceManager.GetString(Text, CultureInfo.CurrentCulture);
        }
    }
}
