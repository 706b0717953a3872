/*
 * Turns text such as a shared link into a MyMoonboardView that carries only an id, taken from the
 * last URL path segment. Any other text gives a view with Id 0.
 */
using IxdeTia.DataViews;
using System;

namespace BralaZo
{
    public static class LocationConvertor
    {
        /// <summary>
        /// Trys the text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static MyMoonboardView TryText(this string text)
        {
            // The Contains check runs before the URI parse, which only accepts an absolute URI.
            if (text.Contains("http") && Uri.TryCreate(text, UriKind.Absolute, out Uri uri))
            {
                if ((uri.Scheme == Uri.UriSchemeHttp) || (uri.Scheme == Uri.UriSchemeHttps))
                {
                  var myMoonboardId =  uri.Segments[uri.Segments.Length - 1].Trim().Replace("/", "");
                  if (int.TryParse(myMoonboardId, out int id))
                  {
                      return new MyMoonboardView() { Id = id };
                  }
                }
            }
            // Every failure path ends here, so callers test Id for 0 instead of null.
            return new MyMoonboardView() { Id = 0 };
        }
    }
}
