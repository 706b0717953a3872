/*
 * An Image subclass with no behaviour beyond the Xamarin.Forms Image.
 */
using IxdeTia;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonboardImage : Image
    {
        public MoonboardImage()
        {
        }
    }
}
