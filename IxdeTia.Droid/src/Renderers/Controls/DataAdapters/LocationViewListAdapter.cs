/*
 * Feeds an ExpandableListView from an observable collection of named location groups, inflating
 * header cells for the groups and hold cells for their locations. A change to the outer collection
 * or to any bound group triggers NotifyDataSetChanged, so the list redraws. Each group's
 * IsExpanded flag mirrors the list's state, and only one group stays open at a time. A tapped hold
 * cell turns orange, the previous one reverts to white, and the location is passed to
 * MoonListView's item selected event.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using IxdeTia.Helpers;
using IxdeTia.DataViews;
using System.Collections.ObjectModel;
using Xamarin.Forms.Platform.Android;
using IxdeTia.UI;
using IxdeTia.Extensions;
using Android.Graphics;

namespace IxdeTia.Renderers.Controls.DataAdapters
{
    public class LocationViewListAdapter : BaseExpandableListAdapter, AdapterView.IOnItemClickListener
    {
        readonly Activity Context;
        private MoonListView moonListView;
        /// <summary>
        /// Position of the open group, or -1 when no group has been opened yet.
        /// </summary>
        int lastExpandedPosition = -1;
        ExpandableListView exListView;
        /// <summary>
        /// These hold the views last highlighted, one by the list's child click event and one by a
        /// cell's own click handler. Each reverts to white when the next one is chosen.
        /// </summary>
        View lastView;
        HoldViewCell lastCell;

        /// <summary>
        /// This must be set before a hold cell is clicked, because the click handler calls it
        /// without a null check.
        /// </summary>
        public MoonListView MoonListView
        {
            get { return moonListView; }
            set
            {
                moonListView = value;
            }
        }

        public ProblemView SelectedView
        {
            get;
            private set;
        }

        public LocationViewListAdapter(Activity newContext,
                             ExpandableListView exListView,
                             ObservableCollection<ExpandableCollection<LocationView>> dataSource) : base()
        {
            Context = newContext;
            Datasource = dataSource;

            this.exListView = exListView;
            // Subscribing here and in GetGroupView keeps the list in step with the data. Dispose
            // removes these handlers again.
            Datasource.CollectionChanged += Datasource_CollectionChanged;
            this.exListView.ChildClick += ExListView_ChildClick;
        }

        void ExListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            if (lastView.IsNotNull())
            {
                lastView.SetBackgroundColor(Color.White);
            }

            e.ClickedView.SetBackgroundColor(AppSettings.MoonLighterOrangeColor.ToAndroid());
            lastView = e.ClickedView;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Releases the Java peer of the highlighted view and detaches every handler this
            // adapter added to the list, the collection and its groups.
            lastView?.Dispose();
            exListView.ChildClick -= ExListView_ChildClick;
            if (Datasource.IsNotNull())
            {
                Datasource.CollectionChanged -= Datasource_CollectionChanged;
                foreach (var group in Datasource)
                {
                    group.CollectionChanged -= List_CollectionChanged;
                }
            }
        }

        void Datasource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public ObservableCollection<ExpandableCollection<LocationView>> Datasource { get; set; }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.SelectionDialogHeaderViewCell, null);
            }

            ExpandableCollection<LocationView> locationGroup = Datasource[groupPosition];
            // Removing the handler before adding it leaves exactly one handler per group, however
            // often the header is rebound.
            locationGroup.CollectionChanged -= List_CollectionChanged;
            locationGroup.CollectionChanged += List_CollectionChanged;
            ProcessViewHeaderCell(view, locationGroup);

            // When the group's stored flag says expanded but the list shows it collapsed, the
            // group is re-expanded, so the model flag wins.
            if (locationGroup.IsExpanded && !isExpanded)
            {
                exListView.ExpandGroup(groupPosition);
            }

            return view;
        }

        public override void OnGroupExpanded(int groupPosition)
        {
            // A null Datasource makes the lifted comparison false. With 3 groups, positions 0 to 2
            // pass and position 3 is ignored.
            if (groupPosition <= Datasource?.Count - 1)
            {
                Datasource[groupPosition].IsExpanded = true;
                base.OnGroupExpanded(groupPosition);
                // Collapsing the earlier group keeps a single group open, and its OnGroupCollapsed
                // then clears that group's flag.
                if (lastExpandedPosition != -1 && groupPosition != lastExpandedPosition)
                {
                    exListView.CollapseGroup(lastExpandedPosition);
                }
                lastExpandedPosition = groupPosition;
            }


        }

        public override void OnGroupCollapsed(int groupPosition)
        {
            if (groupPosition <= Datasource?.Count - 1)
            {
                Datasource[groupPosition].IsExpanded = false;
                base.OnGroupCollapsed(groupPosition);
            }
        }


        void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        private void ProcessViewHeaderCell(View view, ExpandableCollection<LocationView> locationGroup)
        {
            // The inflated header layout must have a HoldsetHeaderViewCell root. Any other type
            // leaves cell null, and the next line throws.
            var cell = view as HoldsetHeaderViewCell;
            cell.LocationGroup = locationGroup;
            var lblTitle = view.FindViewById<TextView>(Resource.Id.lblTitleTextView);
            lblTitle.Text = locationGroup.GroupName;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var cell = convertView as HoldViewCell;
            if (cell.IsNull())
            {
                cell = Context.LayoutInflater.Inflate(Resource.Layout.SelectionDialogViewCell, null) as HoldViewCell;

                // A freshly inflated cell has no click listener, so the handler is attached once
                // per inflated cell. Recycled cells keep it, and because it reads the clicked cell
                // from sender it reports the location currently bound.
                if (!cell.HasOnClickListeners)
                {
                    cell.Click +=
                        (sender, e) =>
                        {
                            if (this.lastCell.IsNotNull())
                            {
                                lastCell.SetBackgroundColor(Color.White);
                            }


                            lastCell = sender as HoldViewCell;
                            if (this.lastCell.IsNotNull())
                            {
                                // lastcell est most recent cell that has been clicked and since thats the only cell that can change colour on list item click i pass in 'true' to set the correct view colour 
                                lastCell.IsSelected = true;
                                lastCell.SetBackgroundColor(AppSettings.MoonLighterOrangeColor.ToAndroid());
                                moonListView.InvokeItemSelectedEvent(lastCell.Location);


                            }
                        };
                }
            }

            ExpandableCollection<LocationView> locationGroup = Datasource[groupPosition];
            cell.Location = locationGroup[childPosition];
            // A recycled cell may carry another row's orange highlight, so every bind first resets
            // its colour and selection.
            cell.SetBackgroundColor(Color.White);
            cell.IsSelected = false;
            MoonViewCellRenderer.ProcessHoldViewCell(cell, cell.Location);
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
        /// Children and groups are not exposed as Java objects. Rows are read from Datasource
        /// directly, and ids are plain positions.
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
            ExpandableCollection<LocationView> locationGroup = Datasource[groupPosition];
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
