/*
 * List cell that adds a bindable MoonBoardDirectoryView to the base cell's command and selection
 * properties. It sets no fixed height and has no other behaviour.
 */
using IxdeTia.Shared.Views;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonDirectoryItemViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty MoonBoardDirectoryItemProperty =
            BindableProperty.Create("MoonBoardDirectoryItem", typeof(MoonBoardDirectoryView), typeof(MoonDirectoryItemViewCell), null, BindingMode.OneWay,
                                    null, null);

        public MoonBoardDirectoryView MoonBoardDirectoryItem
        {
            get { return (MoonBoardDirectoryView)GetValue(MoonBoardDirectoryItemProperty); }
            set { SetValue(MoonBoardDirectoryItemProperty, value); }
        }

        public MoonDirectoryItemViewCell()
        {
        }
    }
}
