/*
 * XAML markup extension that turns its Source text into an embedded-resource ImageSource, or null
 * when Source is empty.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Extensions
{
  public class StarExtension : IMarkupExtension
  {
    public string Source { get; set; }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
      if (Source.IsEmpty()) return null;

      return ImageSource.FromResource(Source, (Type)null);
    }
  }
}
