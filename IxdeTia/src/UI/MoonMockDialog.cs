/*
 * An empty Grid subclass whose only member is a blank constructor.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonMockDialog : Grid
    {
        public MoonMockDialog()
        {
        }
    }
}
