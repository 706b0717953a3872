/*
 * Extends the Xamarin.Forms ListView with bindable properties for item-action commands, behavior
 * flags and a view-type tag, plus public Invoke methods that run those commands for a given item.
 * Three property-changed callbacks turn bindable writes into side effects: ScrollToItem scrolls on
 * iOS, UpdatedItem raises OnListviewItemUpdated, and RefreshVisibleCells raises
 * OnListviewRefreshVisibleCells and then resets itself to false. Every property is declared
 * two-way, so values written inside the view, such as that reset, flow back to a bound source. A
 * small MenuItem subclass at the end carries a bindable MyListView value.
 */
using GalaSoft.MvvmLight.Command;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using Syncfusion.SfPicker.XForms;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonListView : ListView
    {
        /// <summary>
        /// Command run by InvokeItemSelectedEvent, which also depends on AllowsSelection being
        /// true.
        /// </summary>
        public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(MoonListView), default(ICommand), BindingMode.TwoWay, null, null);

        /// <summary>
        /// Raised from OnItemUpdated with the new UpdatedItem value as the event argument.
        /// </summary>
        public event EventHandler<object> OnListviewItemUpdated;

        /// <summary>
        /// Raised once for each false-to-true change of RefreshVisibleCells.
        /// </summary>
        public event EventHandler OnListviewRefreshVisibleCells;

        /// <summary>
        /// Raised only when InvokeActionCompleteEvent is called; no property change triggers it.
        /// </summary>
        public event EventHandler OnListviewActionComplete;

        /// <summary>
        /// Defaults to true, so InvokeItemSelectedEvent runs SelectedCommand unless this is turned
        /// off.
        /// </summary>
        public static readonly BindableProperty AllowsSelectionProperty = BindableProperty.Create(nameof(AllowsSelection), typeof(bool), typeof(MoonListView), true, BindingMode.TwoWay, null, null);
        public bool AllowsSelection
        {
            get { return (bool)GetValue(AllowsSelectionProperty); }
            set { SetValue(AllowsSelectionProperty, value); }
        }

        public ICommand SelectedCommand
        {
            get { return (ICommand)GetValue(SelectedCommandProperty); }
            set { SetValue(SelectedCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to -1 rather than 0.
        /// </summary>
        public static readonly BindableProperty ItemIndexProperty = BindableProperty.Create(nameof(ItemIndex), typeof(int), typeof(MoonListView), -1, BindingMode.TwoWay, null, null);
        public int ItemIndex
        {
            get { return (int)GetValue(ItemIndexProperty); }
            set { SetValue(ItemIndexProperty, value); }
        }
        public static readonly BindableProperty ShouldResetToStartProperty = BindableProperty.Create(nameof(ShouldResetToStart), typeof(bool), typeof(MoonListView), false, BindingMode.TwoWay, null, null);
        public bool ShouldResetToStart
        {
            get { return (bool)GetValue(ShouldResetToStartProperty); }
            set { SetValue(ShouldResetToStartProperty, value); }
        }

        private static void OnScrollToItemChanged(BindableObject bindable,
                                                  object oldValue,
                                                  object newValue)
        {
            // A null value, such as clearing the binding, leaves the scroll position unchanged.
            if (newValue.IsNotNull())
            {
                var v = bindable as MoonListView;

                try
                {
                    // Other platforms ignore this property entirely; on iOS the list jumps without
                    // animation so the item sits at the top.
                    if (Device.RuntimePlatform == Device.iOS)
                        v.ScrollTo(newValue, ScrollToPosition.Start, false);
                }
                catch (ArgumentException)
                {

                }
                catch (Exception)
                {

                }

            }

        }

        /// <summary>
        /// Every write of a value different from the current one goes through
        /// OnScrollToItemChanged.
        /// </summary>
        public static readonly BindableProperty ScrollToItemProperty = BindableProperty.Create(nameof(ScrollToItem), typeof(object), typeof(MoonListView), null, BindingMode.TwoWay, null, OnScrollToItemChanged);
        public object ScrollToItem
        {
            get
            {
                return (object)GetValue(ScrollToItemProperty);
            }
            set
            {
                SetValue(ScrollToItemProperty, value);
            }
        }

        public static readonly BindableProperty MoreInfoCommandProperty = BindableProperty.Create(nameof(MoreInfoCommand), typeof(ICommand), typeof(MoonListView), default(ICommand), BindingMode.TwoWay, null, null);
        public static readonly BindableProperty ShareCommandProperty = BindableProperty.Create(nameof(ShareCommand), typeof(ICommand), typeof(MoonListView), null, BindingMode.TwoWay, null, null);
        public ICommand ShareCommand
        {
            get { return (ICommand)GetValue(ShareCommandProperty); }
            set { SetValue(ShareCommandProperty, value); }
        }

        public static readonly BindableProperty PopupMenuCommandProperty = BindableProperty.Create(nameof(PopupMenuCommand), typeof(ICommand), typeof(MoonListView), default(ICommand), BindingMode.TwoWay, null, null);
        public ICommand PopupMenuCommand
        {
            get { return (ICommand)GetValue(PopupMenuCommandProperty); }
            set { SetValue(PopupMenuCommandProperty, value); }
        }

        public static readonly BindableProperty DeleteAllCommandProperty = BindableProperty.Create(nameof(DeleteAllCommand), typeof(ICommand), typeof(MoonListView), null, BindingMode.TwoWay, null, null);
        public ICommand DeleteAllCommand
        {
            get { return (ICommand)GetValue(DeleteAllCommandProperty); }
            set { SetValue(DeleteAllCommandProperty, value); }
        }

        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand), typeof(MoonListView), null, BindingMode.TwoWay, null, null);
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        public static readonly BindableProperty AddCommandProperty = BindableProperty.Create(nameof(AddCommand), typeof(ICommand), typeof(MoonListView), default(ICommand), BindingMode.TwoWay, null, null);
        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        public ICommand MoreInfoCommand
        {
            get { return (ICommand)GetValue(MoreInfoCommandProperty); }
            set { SetValue(MoreInfoCommandProperty, value); }
        }

        public static readonly BindableProperty CanAddToGroupProperty = BindableProperty.Create(nameof(CanAddToGroup), typeof(bool), typeof(MoonListView), false, BindingMode.TwoWay, null, null);
        public bool CanAddToGroup
        {
            get { return (bool)GetValue(CanAddToGroupProperty); }
            set { SetValue(CanAddToGroupProperty, value); }
        }

        /// <summary>
        /// Defaults to true, unlike CanAddToGroup which defaults to false.
        /// </summary>
        public static readonly BindableProperty CanDeleteFromGroupProperty = BindableProperty.Create(nameof(CanDeleteFromGroup), typeof(bool), typeof(MoonListView), true, BindingMode.TwoWay, null, null);
        public bool CanDeleteFromGroup
        {
            get { return (bool)GetValue(CanDeleteFromGroupProperty); }
            set { SetValue(CanDeleteFromGroupProperty, value); }
        }

        /// <summary>
        /// Tags which kind of content the list shows; nothing in this class branches on it.
        /// </summary>
        public enum ViewTypes { Default, ProblemView, MyListView, SetterView, LogbookEntryView, MoonBoardContactView, MoonBoardUserView, HoldsetupView, LocationView, CommentView, TimerView, RankingView, LogbookSummaryView, LogbookView, LogbookDateView, Bookmarked20View, Menu, Assessment, MyProblemView, MoonBoardDirectory };

        /// <summary>
        /// The default is ProblemView, not the Default member of the enum.
        /// </summary>
        public static readonly BindableProperty ViewTypeProperty = BindableProperty.Create(nameof(ViewType), typeof(ViewTypes), typeof(MoonListView), ViewTypes.ProblemView, BindingMode.TwoWay, null, null);
        public ViewTypes ViewType
        {
            get { return (ViewTypes)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        public static readonly BindableProperty AllowMultipleSelectionProperty = BindableProperty.Create(nameof(AllowMultipleSelection), typeof(bool), typeof(MoonListView), false, BindingMode.TwoWay, null, null);
        public bool AllowMultipleSelection
        {
            get { return (bool)GetValue(AllowMultipleSelectionProperty); }
            set { SetValue(AllowMultipleSelectionProperty, value); }
        }

        public static readonly BindableProperty JumplistTextColorProperty = BindableProperty.Create(nameof(JumplistTextColor), typeof(Color), typeof(MoonListView), Color.Black, BindingMode.TwoWay, null, null);
        public Color JumplistTextColor
        {
            get { return (Color)GetValue(JumplistTextColorProperty); }
            set { SetValue(JumplistTextColorProperty, value); }
        }

        /// <summary>
        /// Writes reach OnItemUpdated, which forwards the new value to OnListviewItemUpdated
        /// subscribers.
        /// </summary>
        public static readonly BindableProperty UpdatedItemProperty = BindableProperty.Create(nameof(UpdatedItem), typeof(object), typeof(MoonListView), null, BindingMode.TwoWay, null, OnItemUpdated);
        public object UpdatedItem
        {
            get
            {
                return GetValue(UpdatedItemProperty);
            }
            set
            {
                SetValue(UpdatedItemProperty, value);
            }
        }

        /// <summary>
        /// Used as a one-shot trigger: writing true fires the refresh event, and the callback
        /// immediately sets it back to false.
        /// </summary>
        public static readonly BindableProperty RefreshVisibleCellsProperty = BindableProperty.Create(nameof(RefreshVisibleCells), typeof(bool), typeof(MoonListView), false, BindingMode.TwoWay, null, OnRefreshVisibleCells);
        public bool RefreshVisibleCells
        {
            get { return (bool)GetValue(RefreshVisibleCellsProperty); }
            set { SetValue(RefreshVisibleCellsProperty, value); }
        }
                
        public static void OnItemUpdated(BindableObject bo, object oldValue, object newValue)
        {
            var view = bo as MoonListView;
            // For object-typed values this compares references, so two separately boxed equal
            // values, for example two boxed 5s, still count as different and raise the event.
            if (oldValue != newValue)
            {
                view.OnListviewItemUpdated?.Invoke(view, newValue);
            }
        }

        static void OnRefreshVisibleCells(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as MoonListView;

            // Only a true value acts; the false written back below re-enters this callback and
            // does nothing.
            if (newValue.ToBool())
            {
                self.OnListviewRefreshVisibleCells?.Invoke(self, EventArgs.Empty);
                // Resetting to false makes the next true write a real change again, so the trigger
                // can fire repeatedly; with two-way binding the false also reaches the source.
                self.RefreshVisibleCells = false;
            }
        }

        public void InvokeItemSelectedEvent<T>(T selectedItem)
        {
            // All three conditions must hold: selection allowed, a command present, and CanExecute
            // accepting this item; otherwise the call does nothing.
            if (AllowsSelection && SelectedCommand.IsNotNull() && SelectedCommand.CanExecute(selectedItem))
                SelectedCommand.Execute(selectedItem);
        }

        public void InvokePopupMenuCommand<T>(T selectedItem)
        {
            // Unlike item selection, this ignores AllowsSelection and only checks the command and
            // its CanExecute.
            if (PopupMenuCommand.IsNotNull() && PopupMenuCommand.CanExecute(selectedItem))
                PopupMenuCommand.Execute(selectedItem);
        }

        /// <summary>
        /// Lets callers signal completion of an action to subscribers without going through a
        /// bindable property.
        /// </summary>
        public void InvokeActionCompleteEvent()
        {
            OnListviewActionComplete?.Invoke(this, EventArgs.Empty);
        }

        public void InvokeMoreInfoCommand<T>(T view)
        {
            // Runs the command without consulting CanExecute; only a null command skips the call.
            if (MoreInfoCommand != null)
                MoreInfoCommand.Execute(view);
        }
        public void InvokeAddCommand<T>(T view)
        {
            // Same pattern as MoreInfo: only a null check, no CanExecute.
            if (AddCommand != null)
                AddCommand.Execute(view);
        }
        public void InvokeShareCommand<T>(T view)
        {
            // Checks CanExecute before running, like the popup menu command.
            if (ShareCommand.IsNotNull() && ShareCommand.CanExecute(view))
                ShareCommand.Execute(view);
        }

        public void InvokeDeleteCommand<T>(T item)
        {
            // Only a null check guards this; CanExecute is not consulted, and the
            // CanDeleteFromGroup flag is not checked here either.
            if (DeleteCommand != null)
                DeleteCommand.Execute(item);
        }

        public void InvokeDeleteAllCommand<T>(T item)
        {
            // The item argument is passed straight through to the command, even though the command
            // acts on everything.
            if (DeleteAllCommand != null)
                DeleteAllCommand.Execute(item);
        }

    }

    /// <summary>
    /// MenuItem variant that can carry a MyListView value through binding.
    /// </summary>
    public class MoonListViewMenuItem : MenuItem
    {
        public static readonly BindableProperty MyListProperty = BindableProperty.Create(nameof(MyList), typeof(MyListView), typeof(MoonListViewMenuItem), null, BindingMode.TwoWay, null, null);
        public MyListView MyList
        {
            get { return (MyListView)GetValue(MyListProperty); }
            set { SetValue(MyListProperty, value); }
        }
    }
}
