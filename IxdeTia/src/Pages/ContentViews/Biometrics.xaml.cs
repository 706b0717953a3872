/*
 * Code-behind for a view whose layout comes entirely from its paired XAML.
 */
using FluentValidation;
using IxdeTia.Behaviors;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    public partial class Biometrics : MoonView
    {
        public Biometrics ()
		{
			// Named XAML elements stay null until this runs.
			InitializeComponent ();
        }
    }
}
