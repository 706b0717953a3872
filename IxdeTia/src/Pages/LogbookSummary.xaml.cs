/*
 * Code-behind for a XAML page; its constructor only loads the markup-defined interface.
 */
using IxdeTia.UI;

namespace IxdeTia.Pages
{
    public partial class LogbookSummary : MoonView
    {
        public LogbookSummary()
        {
            // Builds the controls from the paired XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
