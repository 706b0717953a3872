/*
 * Feeds an ExpandableListView from an observable collection of named problem lists, one group per
 * list and one child row per problem. Header cells show the list name and problem count. Depending
 * on MoonListView, they also show share, delete and add buttons that pass the header's list to
 * MoonListView commands. Collection changes redraw the list, only one group stays expanded, and a
 * group restored as expanded can scroll to MoonListView's ScrollToItem. SelectedView, set by that
 * scroll or by a long press, decides which row is drawn grey.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Renderers.Controls;
using IxdeTia.UI;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace IxdeTia.Renderers.Controls.DataAdapters
{
    public class MyListViewListAdapter : BaseExpandableListAdapter, AdapterView.IOnItemClickListener
    {
        private readonly Activity Context;
        private MoonListView moonListView;
        /// <summary>
        /// Flat list position last scrolled to, or -1 before any scroll.
        /// </summary>
        int selectedItemIndex = -1;
        int lastExpandedPosition = -1;
        ExpandableListView exListView;

        public MoonListView MoonListView
        {
            get { return moonListView; }
            set
            {
                moonListView = value;
            }
        }

        /// <summary>
        /// Problem picked by a long press or by the scroll to ScrollToItem. GetChildView greys the
        /// row whose ApiId and list name match it.
        /// </summary>
        public ProblemView SelectedView { get; private set; }

        public MyListViewListAdapter(Activity newContext,
                             ExpandableListView exListView,
                             ObservableCollection<MyListView> dataSource) : base()
        {
            Context = newContext;
            Datasource = dataSource;

            this.exListView = exListView;
            // Each list gets its own change handler in GetGroupView, and Dispose removes both
            // kinds.
            Datasource.CollectionChanged += Datasource_CollectionChanged;
        }

        void Datasource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (Datasource.IsNotNull())
            {
                // Detaches the handlers this adapter added to the outer collection and to each
                // list.
                Datasource.CollectionChanged -= Datasource_CollectionChanged;
                foreach (var myList in Datasource)
                {
                    myList.CollectionChanged -= List_CollectionChanged;
                }
            }
        }

        public ObservableCollection<MyListView> Datasource { get; set; }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.MyListHeaderViewCell, null);
                // Buttons are set up only when a header is inflated, so a recycled header keeps
                // its buttons. MoonListView must already be set here, because it is read without a
                // null check.
                if (MoonListView.ShareCommand.IsNotNull())
                {
                    var shareBtn = view.FindViewById<ImageButton>(Resource.Id.shareImageButton);
                    shareBtn.Visibility = ViewStates.Visible;
                    shareBtn.Click +=
                        (sender, e) =>
                        {
                            // The button walks up to its header cell and uses the list bound
                            // there. After recycling, it therefore acts on the header's current
                            // list, not the one present when the handler was added.
                            var cell = (sender as View).GetParent<MyListViewHeaderCell>();
                            if (cell.IsNotNull())
                            {
                                // The null-conditional call skips the command if MoonListView has
                                // been cleared since the button was set up.
                                MoonListView?.InvokeShareCommand(cell.MyList);
                            }
                        };
                }

                if (MoonListView.CanDeleteFromGroup)
                {
                    var deleteBtn = view.FindViewById<ImageButton>(Resource.Id.deleteImageButton);
                    deleteBtn.Visibility = ViewStates.Visible;
                    deleteBtn.Click +=
                        (sender, e) =>
                        {
                            var cell = (sender as View).GetParent<MyListViewHeaderCell>();
                            if (cell.IsNotNull())
                            {
                                MoonListView?.InvokeDeleteCommand(cell.MyList);
                            }
                        };
                }

                if (MoonListView.CanAddToGroup)
                {
                    var addBtn = view.FindViewById<ImageButton>(Resource.Id.addImageButton);
                    addBtn.Visibility = ViewStates.Visible;
                    addBtn.Click +=
                        (sender, e) =>
                        {
                            var cell = (sender as View).GetParent<MyListViewHeaderCell>();
                            if (cell.IsNotNull())
                            {
                                MoonListView?.InvokeAddCommand(cell.MyList);
                            }
                        };
                }
            }
            MyListView myList = Datasource[groupPosition];
            // Removing the handler before adding it leaves exactly one handler per list, however
            // often the header is rebound.
            myList.CollectionChanged -= List_CollectionChanged;
            myList.CollectionChanged += List_CollectionChanged;
            ProcessMyListViewHeaderCell(view, myList);

            // A group the model marks expanded but the list shows collapsed is re-expanded here.
            // Only then is a scroll to ScrollToItem attempted.
            if (myList.IsExpanded && !isExpanded)
            {
                exListView.ExpandGroup(groupPosition);

                if (moonListView.ScrollToItem.IsNotNull())
                {
                    var item = moonListView.ScrollToItem as ProblemView;
                    // The match is by ApiId only. The scroll also needs the item's list name to
                    // equal this group's name.
                    SelectedView = myList.FirstOrDefault(it => it.ApiId == item.ApiId);
                    if (SelectedView.IsNotNull())
                    {
                        if (item?.MyList.Name == myList.Name)
                        {
                            // The target is the index in the list plus the group position; the
                            // fourth problem (index 3) in group 2 gives 5.
                            var index = myList.IndexOf(SelectedView) + groupPosition;
                            exListView.SmoothScrollToPositionFromTop(index, 0);
                            selectedItemIndex = index;
                        }
                    }
                }

            }

            return view;
        }

        public override void OnGroupExpanded(int groupPosition)
        {
            // below condition required here as configurationchanged calls onGroupExpanded for last expanded group
            if (groupPosition <= Datasource?.Count - 1)
            {
                // Storing IsExpanded on the list lets GetGroupView restore the open group later.
                Datasource[groupPosition].IsExpanded = true;
                base.OnGroupExpanded(groupPosition);
                // Collapsing the earlier group keeps a single group open.
                if (lastExpandedPosition != -1 && groupPosition != lastExpandedPosition)
                {
                    exListView.CollapseGroup(lastExpandedPosition);
                }

                lastExpandedPosition = groupPosition;
            }

        }

        public override void OnGroupCollapsed(int groupPosition)
        {
            // below condition required here as configurationchanged calls onGroupExpanded for last expanded group
            if (groupPosition <= Datasource?.Count - 1)
            {
                // Clearing the flag stops GetGroupView from expanding this list again.
                Datasource[groupPosition].IsExpanded = false;
                base.OnGroupCollapsed(groupPosition);

            }
        }

        void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        private void ProcessMyListViewHeaderCell(View view, MyListView myList)
        {
            var cell = view as MyListViewHeaderCell;
            cell.MyList = myList;
            var lblTitle = view.FindViewById<TextView>(Resource.Id.lblTitleTextView);
            lblTitle.Text = myList.Name;

            // The singular is used only for exactly one: 0 problems, 1 problem, 5 problems.
            var problemsText = myList.Count > 1 || myList.Count == 0 ? "problems" : "problem";
            var problemsCount = view.FindViewById<TextView>(Resource.Id.problemCountTextView);
            problemsCount.Text = $"{myList.Count} {problemsText}";
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            ProblemViewCell cell = convertView as ProblemViewCell;
            if (cell.IsNull())
            {
                cell = Context.LayoutInflater.Inflate(Resource.Layout.MyListChildViewCell, null) as ProblemViewCell;

                // Handlers are attached once per newly inflated cell. They read the cell from
                // sender, so a recycled cell reports the problem currently bound to it.
                if (cell.IsNotNull() && !cell.HasOnClickListeners)
                {
                    cell.Click +=
                        (sender, e) =>
                        {
                            var v = sender as ProblemViewCell;
                            if (v.IsNotNull())
                            {
                                v.IsSelected = true;
                                moonListView.InvokeItemSelectedEvent(v.Problem);
                            }
                        };

                    cell.LongClick +=
                         (sender, e) =>
                         {
                             var v = sender as ProblemViewCell;
                             if (v.IsNotNull())
                             {
                                 // SelectedView is set before the context menu opens, so the
                                 // problem can be read through it while the menu is shown.
                                 SelectedView = v.Problem;
                                 exListView.ShowContextMenuForChild(cell);
                             }
                         };
                }
            }

            MyListView myList = Datasource[groupPosition];
            cell.Problem = myList[childPosition];
            // Every bind resets a recycled cell. The cell is then greyed only when both ApiId and
            // list name match SelectedView, so the same problem in another list stays white.
            cell.IsSelected = false;
            MoonViewCellRenderer.ProcessProblemViewDetails(cell.Problem, cell);
            if (cell.Problem.ApiId == SelectedView?.ApiId &&
                SelectedView.MyList.IsNotNull() &&
                cell.Problem.MyList.Name == SelectedView.MyList.Name)
            {
                cell.SetBackgroundColor(AppSettings.MoonLightGreyColor.ToAndroid());
            }
            else
            {
                cell.SetBackgroundColor(Android.Graphics.Color.White);
            }

            return cell;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return Datasource[groupPosition].Count;
        }

        public override int GroupCount
        {
            get { return Datasource.Count; }
        }

        /// <summary>
        /// Children and groups are not exposed as Java objects. Rows come straight from Datasource,
        /// and ids are plain positions.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            MyListView myList = Datasource[groupPosition];
            return true;
        }



        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {

        }

        public override bool HasStableIds
        {
            get { return true; }
        }

    }
}
