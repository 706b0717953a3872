/*
 * List cell that holds a bound MoonBoardUserView and can pass a user to its parent list's
 * selection command.
 */
using IxdeTia.Extensions;
using IxdeTia.Shared.Views;
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonBoardUserViewCell : MoonBaseViewCell
	{
		public static readonly BindableProperty MoonBoardUserProperty =
		BindableProperty.Create("MoonBoardUser", typeof(MoonBoardUserView), typeof(MoonBoardUserViewCell), null, BindingMode.OneWay,
			null, null);

		public MoonBoardUserView MoonBoardUser
		{
			get { return (MoonBoardUserView)GetValue(MoonBoardUserProperty); }
			set { SetValue(MoonBoardUserProperty, value); }
		}

        /// <summary>
        /// Runs the parent MoonListView's SelectedCommand with the given view. Nothing happens if
        /// the cell's parent is not a MoonListView, if no command is set, or if CanExecute refuses
        /// the view.
        /// </summary>
        public void RaiseSelected(MoonBoardUserView view)
        {
            var listView = Parent as MoonListView;

            if (listView.IsNotNull() && listView.SelectedCommand.IsNotNull() && listView.SelectedCommand.CanExecute(view))
                listView.SelectedCommand.Execute(view);
        }
	}
}
