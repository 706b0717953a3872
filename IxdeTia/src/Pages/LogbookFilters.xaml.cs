/*
 * Code-behind for a compiled XAML view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxdeTia.UI;

namespace IxdeTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LogbookFilters : MoonView
	{
		public LogbookFilters ()
		{
			// Creates the XAML-declared controls; without it the view stays empty.
			this.InitializeComponent ();
		}
	}
}
