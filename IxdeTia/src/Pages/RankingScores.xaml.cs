/*
 * A view whose XAML bindings resolve against its own properties.
 */
using Xamarin.Forms;
using IxdeTia.UI;

namespace IxdeTia.Pages
{
    public partial class RankingScores : MoonView
    {
        public RankingScores()
        {
            // Set before InitializeComponent, so bindings created while loading already see this
            // context.
            this.BindingContext = this;
            InitializeComponent();
        }
    }
}
