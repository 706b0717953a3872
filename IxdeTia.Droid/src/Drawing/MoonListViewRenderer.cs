/*
 * Android renderer for MoonListView that configures the native ListView and turns its clicks and
 * long-presses into calls on the shared element. OnElementChanged picks a selector drawable per
 * ViewType and subscribes the handlers; problem lists also listen for update and refresh events
 * raised by the element. A click looks up the bound item at its position, casts it to the type
 * that matches ViewType and passes it to the element's selection event. A long-press builds a
 * context menu with this renderer as click listener, which maps the chosen entry back to a Filter
 * and runs the delete, delete-all or popup command. Dispose removes the handlers again.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Drawing;
using IxdeTia.Extensions;
using IxdeTia.Renderers;
using IxdeTia.Renderers.Controls;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.Shared.Views.Assessment;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonListView), typeof(MoonListViewRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonListViewRenderer : ListViewRenderer, Android.Views.IMenuItemOnMenuItemClickListener
    {
        /// <summary>
        /// Set in OnElementChanged and read by every handler, so the handlers assume an element has
        /// already been attached.
        /// </summary>
        IxdeTia.UI.MoonListView moonListView;

        public MoonListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // When the element is removed NewElement is null, so nothing is configured or
            // subscribed for that case.
            if (e.NewElement.IsNotNull() && Control.IsNotNull())
            {
                moonListView = (UI.MoonListView)Element;
                // CacheColorHint tells Android the solid colour to assume behind rows while
                // drawing, here white.
                Control.CacheColorHint = Android.Graphics.Color.White;
                Control.ScrollingCacheEnabled = false;
                Control.ItemClick += Control_ItemClick;

                // Only ProblemView subscribes to the item-update and refresh events; it gets a
                // context menu only when a PopupMenuCommand exists, while MyListView and
                // MyProblemView always get one because CanDelete is true for them.
                switch (moonListView.ViewType)
                {
                    case UI.MoonListView.ViewTypes.ProblemView:
                        Control.SetSelector(Resource.Drawable.listviewselector_problems);
                        moonListView.OnListviewItemUpdated += MoonListView_OnListviewItemUpdated;
                        moonListView.OnListviewRefreshVisibleCells += MoonListView_OnListviewRefreshVisibleCells;
                        if (moonListView.PopupMenuCommand.IsNotNull())
                        {
                            Control.ContextMenuCreated += Control_ContextMenuCreated;
                        }
                        break;
                    case UI.MoonListView.ViewTypes.MoonBoardDirectory:
                        Control.SetSelector(Resource.Drawable.listviewselector_problems);
                        break;
                    case UI.MoonListView.ViewTypes.TimerView:
                        Control.SetSelector(Resource.Drawable.listviewselector_problems);
                        break;
                    case UI.MoonListView.ViewTypes.MyListView:
                    case UI.MoonListView.ViewTypes.MyProblemView:
                        Control.SetSelector(Resource.Drawable.listviewselector_problems);
                        Control.ContextMenuCreated += Control_ContextMenuCreated;
                        break;
                    case UI.MoonListView.ViewTypes.Assessment:
                        Control.SetSelector(Resource.Drawable.listviewselector_setter);
                        break;
                    case UI.MoonListView.ViewTypes.HoldsetupView:
                    case UI.MoonListView.ViewTypes.LogbookView:
                        Control.SetSelector(Resource.Drawable.listviewselector_setter);
                        break;
                    case UI.MoonListView.ViewTypes.Menu:
                        Control.SetSelector(Resource.Drawable.listviewselector_settings);
                        break;
                    case UI.MoonListView.ViewTypes.LocationView:
                    case UI.MoonListView.ViewTypes.CommentView:
                    case UI.MoonListView.ViewTypes.RankingView:
                    case UI.MoonListView.ViewTypes.LogbookSummaryView:
                    default:
                        Control.SetSelector(Resource.Drawable.listviewselector);
                        break;
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Selecting position 0 scrolls to the top; the flag is then put back to false so the
            // next true value is a real change and raises this notification again.
            if (e.PropertyName == UI.MoonListView.ShouldResetToStartProperty.PropertyName)
            {
                // scroll to top of list 
                if (moonListView.ItemsSource.IsNotNull() && moonListView.ShouldResetToStart)
                {
                    Control.SetSelection(0);
                    moonListView.ShouldResetToStart = false;
                }
            }
        }

        void MoonListView_OnListviewRefreshVisibleCells(object sender, EventArgs e)
        {
            // Redraws every visible cell, then signals the element that the requested action has
            // finished.
            RefreshCells();
            moonListView.InvokeActionCompleteEvent();
        }

        void MoonListView_OnListviewItemUpdated(object sender, object e)
        {
            if (e.IsNotNull())
            {
                // Any payload that is not a ProblemView becomes null through the cast, and
                // RefreshCells then redraws all visible cells rather than one.
                RefreshCells(e as ProblemView);
            }

            moonListView.InvokeActionCompleteEvent();
        }

        /// <summary>
        /// Walks only the rows Android currently has on screen; child index 0 is the first visible
        /// position, not item 0. With a null dataView every visible cell is redrawn from its own problem.
        /// </summary>
        void RefreshCells(ProblemView dataView = null)
        {
            var listView = Control;
            var firstPosVisible = listView.FirstVisiblePosition;

            // Child count on screen is Last - First + 1; with FirstVisiblePosition 10 and
            // LastVisiblePosition 14 the loop visits children 0 to 4, which are items 10 to 14.
            for (int index = 0; index <= (listView.LastVisiblePosition - listView.FirstVisiblePosition); index++)
            {
                var childView = listView.GetChildAt(index);

                if (childView.IsNotNull() && childView is LinearLayout)
                {
                    // The row's LinearLayout wraps the Forms cell, and GetChild digs that
                    // ProblemViewCell out of it.
                    var currentCell = ((LinearLayout)childView).GetChild<ProblemViewCell>();
                    // Rows are matched by ApiId, so a refreshed copy of a problem still finds the
                    // cell that shows the older instance.
                    if (dataView.IsNull() || dataView.ApiId == currentCell.Problem.ApiId) // selected problem has been updated, check if it's in list
                    {
                        // When a specific problem was passed its new data is drawn into the cell;
                        // otherwise the cell is redrawn from the problem it already holds.
                        MoonViewCellRenderer.ProcessProblemViewDetails(dataView ?? currentCell.Problem, currentCell);
                    }
                }
            }
        }

        void Control_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The click position is mapped back to the bound item through the adapter; without an
            // item there is nothing to report.
            var obj = (sender as Android.Widget.ListView).GetItemAtPosition(e.Position);

            if (obj.IsNull())
            {
                return;
            }
            // Most view types only raise the typed selection event; contacts, my problems,
            // problems and setters also fetch the row's cell, and the problem-based types toggle
            // that cell's IsSelected after raising the event.
            switch (moonListView.ViewType)
            {
                case UI.MoonListView.ViewTypes.CommentView:
                    var comment = obj.Cast<LogbookCommentView>();
                    moonListView.InvokeItemSelectedEvent<LogbookCommentView>(comment);
                    break;
                case UI.MoonListView.ViewTypes.LogbookView:
                case UI.MoonListView.ViewTypes.LogbookSummaryView:
                case UI.MoonListView.ViewTypes.LogbookDateView:
                    var logbookview = obj.Cast<LogbookSummaryView>();
                    moonListView.InvokeItemSelectedEvent<LogbookSummaryView>(logbookview);
                    break;
                case UI.MoonListView.ViewTypes.LogbookEntryView: // logbooks
                    var entry = obj.Cast<LogbookEntryView>();
                    moonListView.InvokeItemSelectedEvent<LogbookEntryView>(entry);
                    break;
                case UI.MoonListView.ViewTypes.MoonBoardUserView: // Directory users  
                    var directoryuser = obj.Cast<MoonBoardUserView>();
                    moonListView.InvokeItemSelectedEvent<MoonBoardUserView>(directoryuser);
                    break;
                case UI.MoonListView.ViewTypes.TimerView: // timers
                    var timer = obj.Cast<MoonTimerView>();
                    moonListView.InvokeItemSelectedEvent<MoonTimerView>(timer);
                    break;
                case UI.MoonListView.ViewTypes.RankingView:
                    var ranking = obj.Cast<RankingView>();
                    moonListView.InvokeItemSelectedEvent<RankingView>(ranking);
                    break;
                case UI.MoonListView.ViewTypes.MoonBoardContactView: // contacts
                    // Contact rows ignore clicks entirely unless the element allows selection.
                    if (!moonListView.AllowsSelection)
                    {
                        return;
                    }
                    var contact = obj.Cast<ContactView>();
                    // e.View is the row's LinearLayout, from which the typed cell is pulled.
                    var contactCell = ((LinearLayout)e.View).GetChild<Renderers.Controls.MoonBoardContactViewCell>();
                    ViewCellSelected<Renderers.Controls.MoonBoardContactViewCell, ContactView>(contactCell, contact);
                    break;
                case UI.MoonListView.ViewTypes.MyProblemView: // my problems
                    var myproblem = obj.Cast<ProblemView>();
                    var myproblemCell = ((LinearLayout)e.View).GetChild<MyProblemViewCell>();
                    if (myproblemCell.IsNotNull() && myproblem.IsNotNull())
                    {
                        ViewCellSelected<MyProblemViewCell, ProblemView>(myproblemCell, myproblem);
                        myproblemCell.IsSelected = !myproblemCell.IsSelected;
                    }
                    break;
                case UI.MoonListView.ViewTypes.ProblemView: // problems (library problems, moonrun problems and custom list problems)
                case UI.MoonListView.ViewTypes.MyListView:
                    var problem = obj.Cast<ProblemView>();
                    var problemCell = ((LinearLayout)e.View).GetChild<ProblemViewCell>();
                    if (problemCell.IsNotNull() && problem.IsNotNull())
                    {
                        ProcessProblemViewCell(problemCell, problem);
                    }
                    break;
                case UI.MoonListView.ViewTypes.SetterView: // setters
                    var setter = obj.Cast<SetterView>();
                    var setterCell = ((LinearLayout)e.View).GetChild<SetterViewCell>();
                    ViewCellSelected<SetterViewCell, SetterView>(setterCell, setter);
                    break;
                case UI.MoonListView.ViewTypes.HoldsetupView: // holdsetups
                    var holdsetup = obj.Cast<HoldsetupView>();
                    moonListView.InvokeItemSelectedEvent<HoldsetupView>(holdsetup);
                    break;
                case UI.MoonListView.ViewTypes.LocationView: // locations
                    var location = obj.Cast<LocationView>();
                    moonListView.InvokeItemSelectedEvent<LocationView>(location);
                    break;
                case UI.MoonListView.ViewTypes.Menu: // menus
                    var menuitem = obj.Cast<Masters.MenuItem>();
                    moonListView.InvokeItemSelectedEvent<Masters.MenuItem>(menuitem);
                    break;
                case UI.MoonListView.ViewTypes.Assessment:
                    var assessment = obj.Cast<MoonBoardAssessmentView>();
                    moonListView.InvokeItemSelectedEvent<MoonBoardAssessmentView>(assessment);
                    break;
                case UI.MoonListView.ViewTypes.MoonBoardDirectory: // Directory dashboard
                    var dashboard = obj.Cast<MoonBoardDirectoryView>();
                    moonListView.InvokeItemSelectedEvent<MoonBoardDirectoryView>(dashboard);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Raises selection with the entry's Problem instead of the entry itself, then flips the
        /// cell's selected state.
        /// </summary>
        void ProcessLogbookViewCell(LogbookViewCell cell, LogbookEntryView view)
        {
            moonListView.InvokeItemSelectedEvent<ProblemView>(view.Problem);
            cell.IsSelected = !cell.IsSelected;
        }

        void ProcessMyListViewCell(MyListViewCell cell, MyListView mylist)
        {
            moonListView.InvokeItemSelectedEvent<MyListView>(mylist);
            cell.IsSelected = !cell.IsSelected;
        }

        /// <summary>
        /// Sets the element's SelectedItem to the setter string instead of raising the selection
        /// event.
        /// </summary>
        void ProcessSetterViewCell(SetterViewCell cell, string setter)
        {
            moonListView.SelectedItem = setter;
            cell.IsSelected = !cell.IsSelected;
        }

        /// <summary>
        /// The cell argument is not read; only the view is passed on, typed as U, and nothing
        /// happens when no element is attached.
        /// </summary>
        void ViewCellSelected<T, U>(T cell, U view)
        {
            moonListView?.InvokeItemSelectedEvent<U>(view);
        }

        void ProcessProblemViewCell(ProblemViewCell cell, ProblemView problemView)
        {
            moonListView?.InvokeItemSelectedEvent<ProblemView>(problemView);
            // Flipping IsSelected on every click makes repeated clicks on the same row alternate
            // between selected and unselected.
            cell.IsSelected = !cell.IsSelected;
        }

        protected override void Dispose(bool disposing)
        {
            // Each removal is guarded so Dispose also works for a renderer whose control or
            // element was never set.
            if (Control.IsNotNull())
            {
                Control.ItemClick -= Control_ItemClick;
            }

            if (moonListView.IsNotNull() && moonListView.PopupMenuCommand.IsNotNull() && Control.IsNotNull())
            {
                Control.ContextMenuCreated -= Control_ContextMenuCreated;
            }

            if (moonListView.IsNotNull())
            {
                moonListView.OnListviewItemUpdated -= MoonListView_OnListviewItemUpdated;
                moonListView.OnListviewRefreshVisibleCells -= MoonListView_OnListviewRefreshVisibleCells;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// True only for the user's own lists, whose rows can always be deleted from the context
        /// menu.
        /// </summary>
        bool CanDelete()
        {
            return moonListView.ViewType == UI.MoonListView.ViewTypes.MyListView || moonListView.ViewType == UI.MoonListView.ViewTypes.MyProblemView;
        }

        void Control_ContextMenuCreated(object sender, Android.Views.View.CreateContextMenuEventArgs e)
        {
            var listview = sender as Android.Widget.ListView;

            // A menu is built only for problem lists with a popup command or for deletable lists;
            // other view types get no entries.
            if ((moonListView.ViewType == UI.MoonListView.ViewTypes.ProblemView && moonListView.PopupMenuCommand.IsNotNull()) || CanDelete())
            {
                // For a long-press on an AdapterView the menu info carries the adapter position of
                // the pressed row.
                var info = (AdapterView.AdapterContextMenuInfo)e.MenuInfo;
                var position = info.Position;

                var mi = listview.GetItemAtPosition(position).Cast<ProblemView>();

                if (mi.IsNotNull())
                {
                    // Since CanDelete alone makes this true, the single-delete branch below is
                    // reached only by ProblemView items with CanBeRemoved set.
                    if ((moonListView.ViewType == UI.MoonListView.ViewTypes.MyListView && mi.CanBeRemoved) || CanDelete())
                    {
                        e.Menu.SetHeaderTitle("Actions");
                        // Added without an id, this entry's ItemId is 0, which OnMenuItemClick
                        // treats as a plain delete unless 0 equals DeleteAll.
                        e.Menu.Add("Delete " + mi.Name).SetOnMenuItemClickListener(this);
                        e.Menu.Add(0, IxdeTia.Shared.Filter.DeleteAll.ToInt32(), 0, "Delete all problems").SetOnMenuItemClickListener(this);
                        return;
                    }
                    if (mi.CanBeRemoved || CanDelete())
                    {
                        e.Menu.SetHeaderTitle("Actions");
                        e.Menu.Add("Delete " + mi.Name).SetOnMenuItemClickListener(this);
                        return;
                    }

                    e.Menu.SetHeaderTitle("Show problems that are...");
                    // Each entry stores its Filter value as the menu item id so OnMenuItemClick
                    // can recover which filter was chosen.
                    e.Menu.Add(0, IxdeTia.Shared.Filter.Setters.ToInt32(), 0, "Set by " + mi.Setby).SetOnMenuItemClickListener(this);
                    e.Menu.Add(0, IxdeTia.Shared.Filter.Grade.ToInt32(), 0, "Graded " + mi.Grade).SetOnMenuItemClickListener(this);
                    e.Menu.Add(0, IxdeTia.Shared.Filter.Benchmark.ToInt32(), 0, mi.Grade + " benchmarks").SetOnMenuItemClickListener(this);
                    e.Menu.Add(0, IxdeTia.Shared.Filter.Profile.ToInt32(), 0, "View " + mi.Setby + "'s profile").SetOnMenuItemClickListener(this);
                    // Order 1 puts this entry after the order-0 filter entries.
                    e.Menu.Add(0, IxdeTia.Shared.Filter.Logbook.ToInt32(), 1, "More info...").SetOnMenuItemClickListener(this);
                }
            }
        }

        /// <summary>
        /// Re-reads the pressed item from the menu info and repeats the branch tests of
        /// Control_ContextMenuCreated, so the action matches the menu that was built; returning
        /// true marks the click as handled.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            var position = info.Position;

            var mi = Control.GetItemAtPosition(position).Cast<ProblemView>();

            if (mi.IsNotNull())
            {

                // The item id is cast back to the Filter value stored when the menu was created.
                var type = (IxdeTia.Shared.Filter)item.ItemId;

                if ((moonListView.ViewType == UI.MoonListView.ViewTypes.MyListView && mi.CanBeRemoved) || CanDelete())
                {
                    if (type == IxdeTia.Shared.Filter.DeleteAll)
                    {
                        moonListView.InvokeDeleteAllCommand<ProblemView>(mi);
                    }
                    else
                    {
                        moonListView.DeleteCommand.Execute(mi);
                    }
                }
                else if (mi.CanBeRemoved || CanDelete())
                {
                    moonListView.DeleteCommand.Execute(mi);
                }
                else
                {
                    // MenuAction pairs the pressed problem with the chosen filter so one command
                    // can serve every filter entry.
                    moonListView.PopupMenuCommand.Execute(new MenuAction<ProblemView, IxdeTia.Shared.Filter>
                    {
                        Item = mi,
                        Value = type
                    });
                }
            }

            return true;
        }
    }
}
