/*
 * Code-behind for a XAML content view deriving from MoonView; it only loads its XAML-declared
 * layout.
 */
using IxdeTia.Convertors;
using IxdeTia.ViewModels;
using IxdeTia.UI;
using Syncfusion.SfPicker.XForms;
using IxdeTia.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages.ContentViews
{
    public partial class Assessments : MoonView
    {
        public Assessments()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }

}
