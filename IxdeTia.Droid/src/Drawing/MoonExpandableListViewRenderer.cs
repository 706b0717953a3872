/*
 * Android renderer for MoonExpandableListView, backed by a native ExpandableListView.
 * OnElementChanged creates the native list once, styles it, registers it for the main activity's
 * context menu and attaches one of three adapters chosen by ViewType. Each adapter reads
 * Element.ItemsSource as the collection type it expects. When ItemsSource later changes,
 * OnElementPropertyChanged hands the new collection to the existing adapter and notifies it, so
 * the adapter set at creation must match the current ViewType. For MyListView with deleting
 * allowed, the context menu offers Delete, which passes the adapter's SelectedView to the MyLists
 * view model's RemoveFromListCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using IxdeTia.UI;
using IxdeTia.Renderers.Controls;
using Android.Graphics.Drawables;
using IxdeTia.DataViews;
using IxdeTia.Renderers.Controls.DataAdapters;
using IxdeTia.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;
using IxdeTia.Extensions;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonExpandableListView), typeof(IxdeTia.Drawing.MoonExpandableListViewRenderer))]
namespace  IxdeTia.Drawing
{
    public class MoonExpandableListViewRenderer : ViewRenderer<MoonExpandableListView, ExpandableListView>,
        IMenuItemOnMenuItemClickListener
    {
        /// <summary>
        /// Cached element, set whenever a new element arrives. The property-change and menu
        /// handlers read ViewType and the delete flag from it.
        /// </summary>
        MoonExpandableListView moonListView;
        /// <summary>
        /// Assigned only when the renderer creates its native control, and used afterwards to reach
        /// the current adapter.
        /// </summary>
        ExpandableListView nativeListView;

        public MoonExpandableListViewRenderer(Context context)
            : base(context) { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<MoonExpandableListView> e)
        {
            base.OnElementChanged(e);

            // The native list is built only on the first call. Later element changes reuse it and
            // only reapply the settings and the adapter.
            if (Control.IsNull())
            {
                nativeListView = new ExpandableListView(Context)
                {
                    ScrollingCacheEnabled = false,
                };
                SetNativeControl(nativeListView);
            }

            if (e.NewElement.IsNotNull() && Control.IsNotNull())
            {
                moonListView = Element;
                nativeListView.FastScrollEnabled = false;
                nativeListView.SetChildDivider(new ColorDrawable(AppSettings.MoonLightGreyColor.ToAndroid()));
                nativeListView.ChoiceMode = ChoiceMode.Single;
                MainActivity.AppMainActivity.RegisterForContextMenu(nativeListView);

                // Without selection, a transparent selector hides the pressed highlight; otherwise
                // the itemSelected drawable marks the chosen row.
                if (!moonListView.AllowsSelection)
                    nativeListView.SetSelector(Resource.Drawable.transparent);
                else
                    nativeListView.SetSelector(Resource.Drawable.itemSelected);

                // Passing null removes the default expand and collapse arrow from group rows.
                nativeListView.SetGroupIndicator(null);

                // A ViewType other than these three leaves the list without an adapter.
                switch (moonListView.ViewType)
                {
                    case MoonListView.ViewTypes.MyListView:

                        // This is a direct cast, so ItemsSource must be an
                        // ObservableCollection<MyListView> or an InvalidCastException is thrown.
                        // The LocationView case casts the same way.
                        ObservableCollection<MyListView> data = (ObservableCollection<MyListView>)Element.ItemsSource;
                        var myListViewAdapter = new MyListViewListAdapter(MainActivity.AppMainActivity, 
                                                                            nativeListView, 
                                                                            data)
                        {
                            MoonListView = moonListView
                        };
                        nativeListView.SetAdapter(myListViewAdapter);
                        break;

                    case MoonListView.ViewTypes.LocationView:

                        ObservableCollection<ExpandableCollection<LocationView>> locationData 
                            = (ObservableCollection<ExpandableCollection<LocationView>>)Element.ItemsSource;
                        
                        var locationViewAdapter = new LocationViewListAdapter(MainActivity.AppMainActivity, 
                                                                                nativeListView, 
                                                                                locationData)
                        {
                            MoonListView = moonListView
                        };

                        nativeListView.SetAdapter(locationViewAdapter);
                        break;

                    case MoonListView.ViewTypes.LogbookView:

                        // The as-cast yields null, rather than throwing, when ItemsSource is not
                        // an ICollection<LogbookSummaryView>.
                        ICollection<LogbookSummaryView> logbookData 
                            = Element.ItemsSource as ICollection<LogbookSummaryView>;

                        var logbookViewAdapter = new LogbookViewListAdapter(MainActivity.AppMainActivity, 
                                                                            nativeListView, 
                                                                            logbookData)
                        {
                            MoonListView = moonListView
                        };

                        nativeListView.SetAdapter(logbookViewAdapter);
                        break;
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only ItemsSource changes are handled. The adapter object is kept, and only its
            // Datasource is swapped before NotifyDataSetChanged refreshes the rows.
            if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName)
            {
                if (moonListView.ViewType == MoonListView.ViewTypes.LogbookView)
                {
                    var adapter = nativeListView.ExpandableListAdapter as LogbookViewListAdapter;
                    // Here the cast is to ObservableCollection<LogbookSummaryView>, a narrower
                    // type than the ICollection accepted at creation, so a replacement source must
                    // be of that type.
                    adapter.Datasource = (ObservableCollection<LogbookSummaryView>)Element.ItemsSource;
                    adapter.NotifyDataSetChanged();
                }
                else if (moonListView.ViewType == MoonListView.ViewTypes.MyListView)
                {
                    var adapter = nativeListView.ExpandableListAdapter as MyListViewListAdapter;
                    adapter.Datasource = (ObservableCollection<MyListView>)Element.ItemsSource;
                    adapter.NotifyDataSetChanged();
                }
                else if (moonListView.ViewType == MoonListView.ViewTypes.LocationView)
                {
                    var adapter = nativeListView.ExpandableListAdapter as LocationViewListAdapter;
                    adapter.Datasource = (ObservableCollection<ExpandableCollection<LocationView>>)Element.ItemsSource;
                    adapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// The menu is offered only when deleting is allowed and the view type is MyListView.
        /// </summary>
        protected override void OnCreateContextMenu(IContextMenu menu)
        {
            if (moonListView.CanDeleteFromGroup)
            {
                if (moonListView.ViewType == MoonListView.ViewTypes.MyListView)
                {
                    base.OnCreateContextMenu(menu);
                    menu.SetHeaderTitle("Actions");
                    menu.SetHeaderIcon(Resource.Drawable.overflow);
                    var deleteMenuItem = menu.Add("Delete");
                    deleteMenuItem.SetOnMenuItemClickListener(this);
                }
            }
        }

        /// <summary>
        /// Raises the element's item-selected event with the problem view first, then flips the
        /// cell's IsSelected flag.
        /// </summary>
        void ProcessProblemViewCell(ProblemViewCell cell, ProblemView problemView)
        {
            moonListView.InvokeItemSelectedEvent(problemView);
            cell.IsSelected = !cell.IsSelected;
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            // Only a MyListViewListAdapter carries the SelectedView used here. With any other
            // adapter, or with no selection, nothing is removed.
            var adapter = nativeListView.ExpandableListAdapter as MyListViewListAdapter;
            if (adapter.IsNotNull() && adapter.SelectedView.IsNotNull())
            {
                var myListsViewModel = App.Locator.MyLists;
                myListsViewModel.RemoveFromListCommand.Execute(adapter.SelectedView);
            }
            // Returning true reports the click as handled whether or not an item was removed.
            return true;
        }
    }
}
