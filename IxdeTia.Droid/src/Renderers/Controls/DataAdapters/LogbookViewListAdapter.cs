/*
 * Fills an ExpandableListView from LogbookSummaryView groups: each header shows a date and a
 * problem count, and each child is a LogbookViewCell for one entry taken from its group by index.
 * The constructor turns the input into an ObservableCollection and subscribes to it, GetGroupView
 * subscribes to each group it shows, and either change calls NotifyDataSetChanged so the list
 * redraws. Expansion is kept on each group's IsExpanded, which OnGroupExpanded and
 * OnGroupCollapsed write and GetGroupView reads back. A tap on a child marks its cell selected and
 * passes its entry to MoonListView, so that property must be set before any child is clicked.
 * Dispose removes the handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Object = Java.Lang.Object;

namespace IxdeTia.Renderers.Controls.DataAdapters
{
    public class LogbookViewListAdapter : BaseExpandableListAdapter
    {

        /// <summary>
        /// Receives item-selected events from child taps; it stays null until the MoonListView
        /// property is assigned.
        /// </summary>
        MoonListView moonListView;
        /// <summary>
        /// Activity whose LayoutInflater builds the header and child views.
        /// </summary>
        readonly Activity Context;
        /// <summary>
        /// List that group views re-expand when the model says a group should be open.
        /// </summary>
        readonly ExpandableListView exListView;

        public MoonListView MoonListView {
            get{ return moonListView; }
            set { moonListView = value; }
        }

        public LogbookEntryView SelectedView { get; private set; }

        public LogbookViewListAdapter(Activity newContext,
                                   ExpandableListView exListView,
                                   ICollection<LogbookSummaryView> dataSource)
        {
            Context = newContext;
            // As an ObservableCollection, adding or removing a whole day raises CollectionChanged,
            // and that redraws the list.
            Datasource = dataSource.ToObservableCollection();
            this.exListView = exListView;
            if (Datasource.IsNotNull()){
                Datasource.CollectionChanged += Datasource_CollectionChanged;
            }
        }

        void Datasource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Removes the collection handler and the per-group handlers that GetGroupView added;
        /// removing a handler from a group that was never shown does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (Datasource.IsNotNull())
            {
                Datasource.CollectionChanged -= Datasource_CollectionChanged;
                foreach (var day in Datasource)
                {
                    day.CollectionChanged -= CollectionChanged;
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<LogbookSummaryView> Datasource { get; set; }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                // Header views are inflated only when no recycled view is passed in, and the data
                // is rebound to them on every call.
                view = Context.LayoutInflater.Inflate(Resource.Layout.LogbookTableHeader, null); // ExpandableList Header
            }
            LogbookSummaryView data = Datasource[groupPosition];
            // Removing before adding keeps at most one subscription per group, however often the
            // group is drawn; a group drawn three times still raises one NotifyDataSetChanged per
            // change.
            data.CollectionChanged -= CollectionChanged;
            data.CollectionChanged += CollectionChanged;
            ProcessHeaderCell(view, data);

            // Brings the view back in line with the model: if a refresh leaves a group collapsed
            // while its IsExpanded flag is still true, the group is expanded again.
            if (data.IsExpanded && !isExpanded){
                exListView.ExpandGroup(groupPosition);
            }

            return view;
        }

        /// <summary>
        /// Writing the state into the model lets it survive view recycling and redraws;
        /// GetGroupView relies on it.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            Datasource[groupPosition].IsExpanded = true;
            base.OnGroupExpanded(groupPosition);
        }

        public override void OnGroupCollapsed(int groupPosition)
        {
            Datasource[groupPosition].IsExpanded = false;
            base.OnGroupCollapsed(groupPosition);
        }

        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        void ProcessHeaderCell(View view, LogbookSummaryView logbook)
        {
            view.FindViewById<TextView>(Resource.Id.dateClimbed).Text = logbook.DateClimbedAsString;
            // Plural unless exactly one: Count 0 gives "0 - problems", 1 gives "1 - problem", and
            // 5 gives "5 - problems".
            var suffix = logbook.Count > 1 || logbook.Count == 0 ? "problems" : "problem";
            view.FindViewById<TextView>(Resource.Id.problemCount).Text = string.Format("{0} - {1}", logbook.Count, suffix);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // A recycled view is reused only if it is a LogbookViewCell; the LogbookTableItem
            // layout root must be that type, or the cast yields null.
            LogbookViewCell item = convertView as LogbookViewCell;
            if (item == null){
                item = Context.LayoutInflater.Inflate(Resource.Layout.LogbookTableItem, null) as LogbookViewCell;
                // The handler is attached only to freshly inflated cells. It reads the entry from
                // the sender at click time, so a recycled cell reports the entry it is bound to
                // now.
                if (!item.HasOnClickListeners){
                    item.Click += (sender, e) => {
                        var logbookCell = sender as LogbookViewCell;
                        if (logbookCell.IsNotNull()){
                            logbookCell.IsSelected = true;
                            moonListView.InvokeItemSelectedEvent(logbookCell.LogbookEntry);
                        }
                    };
                }
            }
            // The group's indexer supplies the entry, and ProcessLogbookViewCell then fills the
            // cell's views from it.
            item.LogbookEntry = Datasource[groupPosition][childPosition];
            Renderers.MoonViewCellRenderer.ProcessLogbookViewCell(item);
            return item;
        }

        /// <summary>
        /// Matches the count shown in the header, because both read the group's Count.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return Datasource[groupPosition].Count;
        }

        public override int GroupCount
        {
            get
            {
                return Datasource.Count;
            }
        }

        public override Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <summary>
        /// Child ids are simply their positions within the group.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Every child accepts clicks, which lets the tap handler above run.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }
    }
}
