/*
 * XAML markup extension that uses its Text as a key into the TextResources resource manager and
 * returns the localized string.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Localization
{
	[ContentProperty(nameof(Text))]
	public class TranslateExtension : IMarkupExtension
	{
		const string ResourceId = "IxdeTia.TextResources";

		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null) return string.Empty;
			var translation = TextResources.ResourceManager.GetString(Text);
			// A missing key falls back to the key itself, so "Save" with no entry still shows
			// "Save".
			if (translation == null)
			{
				translation = Text;
			}
			return translation;
		}
	}
}
