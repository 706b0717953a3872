/*
 * Scales a font size by how far the actual height differs from the requested height; a negative
 * request is replaced by the font size.
 */
namespace IxdeTia.Helpers
{
  public class MoonControlUtils
  {

    public static double AdjustFontSize(double requestedHeight, double actualHeight, double fontSize)
    {
      requestedHeight = requestedHeight < 0 ? fontSize : requestedHeight;

      double percentDiff = 0;

      // Shrinks when the request exceeds the actual height, e.g. requested 20, actual 15, font 10
      // gives 7.5. Otherwise it grows, e.g. requested 10, actual 20, font 10 gives 15.
      if (requestedHeight > actualHeight)
      {
        percentDiff = (requestedHeight - actualHeight) / requestedHeight * 100;
        if (percentDiff > 0)
        {
          return fontSize - (percentDiff / 100 * fontSize);
        }
      }
      else
      {
        percentDiff = (actualHeight - requestedHeight) / actualHeight * 100;
        if (percentDiff > 0)
        {
          return fontSize + (percentDiff / 100 * fontSize);
        }
      }

      return fontSize;
    }
  }
}
