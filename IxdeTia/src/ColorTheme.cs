using Xamarin.Forms;

namespace IxdeTia
{
    /// <summary>
    /// The three shades of one named colour theme, read from the app resources by App.GetTheme.
    /// </summary>
    public class ColorTheme
    {
        public Color Primary { get; set; }
        public Color Light { get; set; }
        public Color Dark { get; set; }
    }
}
