/*
 * Lays out a row of tab headers above a shared content area and switches which tab's content is
 * visible. Initialize builds a two-row grid with a 44-unit horizontal scroll view of headers over
 * a star-sized content row, and creates TabItems. Each item added to that collection gets a header
 * column, a tap recognizer, and its content placed in row 1. Tapping a header deselects and hides
 * every other tab, selects and shows the tapped one, and then runs TabChangedCommand with the
 * header.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// View 여러개 보여줄수 있는 View 입니다.
    /// </summary>
    public class MoonTabView : Grid
    {
        ScrollView scrHeader = new ScrollView();
        public MoonTabView()
        {
            Initialize();
        }

        void Initialize()
        {
            Grid grdHeader = new Grid()
            {
                ColumnSpacing = 3
            };

            grdHeader.RowDefinitions.Add(new RowDefinition() { Height = 44 });

            //Header row
            RowDefinitions.Add(new RowDefinition() { Height = 44 });

            //Content row
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            scrHeader = new ScrollView()
            {
                Content = grdHeader,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };

            Children.Add(scrHeader);

            Grid.SetRow(scrHeader, 0);

            BackgroundColor = Color.White;

            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            // The handler is attached to this collection instance only, so a collection assigned
            // later through the TabItems property gets no headers or content placed.
            TabItems = new ObservableCollection<MoonTabItem>();
            TabItems.CollectionChanged += (sender, e) =>
            {
                // Only Add is handled, and only the first new item of each notification is read,
                // which matches the single-item notification ObservableCollection.Add raises.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    //Add column
                    var cd = new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    };

                    // Each tab gets an equal star column, and its header goes in the newest one:
                    // adding the third tab makes Count 3 and puts the header in column 2.
                    grdHeader.ColumnDefinitions.Add(cd);

                    //Setup header
                    var newTab = (MoonTabItem)e.NewItems[0];

                    grdHeader.Children.Add(newTab.Header);
                    Grid.SetColumn(newTab.Header, (int)grdHeader.ColumnDefinitions.Count - 1);
                    var tapGesture = new TapGestureRecognizer()
                    {
                        CommandParameter = newTab.Header,
                        NumberOfTapsRequired = 1
                    };

                    // Tapped is raised with the header view as sender, which TapGesture_Tapped
                    // casts back to MoonTabItemHeader.
                    tapGesture.Tapped += TapGesture_Tapped;

                    newTab.Header.GestureRecognizers.Add(tapGesture);

                    //Setup content
                    if (newTab.Content.IsNotNull())
                    {
                        //Hide unselected content
                        if (newTab.IsSelected == false)
                        {
                            // All contents share row 1 and overlap, so visibility alone decides
                            // which one shows; a tab that isn't selected when added starts hidden.
                            newTab.Content.IsVisible = false;
                        }

                        this.Children.Add(newTab.Content);
                        Grid.SetRow(newTab.Content, 1);
                    }
                }
            };
        }

        private void TapGesture_Tapped(object sender, EventArgs e)
        {
            var item = (MoonTabItemHeader)sender;

            // Tapping the tab that is already selected does nothing and does not run
            // TabChangedCommand.
            if (item.TabItem.IsSelected)
            {
                return;
            }

            // Other tabs are deselected first, so their headers go back to HeaderTextColor and
            // their content is hidden before the tapped tab shows. Tabs without Content skip the
            // visibility step.
            TabItems.Where(it => it.Header != item)
                .ForEach(it =>
                {
                    it.IsSelected = false;
                    if (it.Content.IsNotNull())
                    {
                        it.Content.IsVisible = false;
                    }
                });

            // After the early return IsSelected is false here, so this always selects, and its
            // callback paints the header orange.
            item.TabItem.IsSelected = !item.TabItem.IsSelected;
            if (item.TabItem.Content.IsNotNull())
            {
                item.TabItem.Content.IsVisible = item.TabItem.IsSelected;
            }

            // The command receives the tapped MoonTabItemHeader, not the MoonTabItem; the item is
            // reachable through the header's TabItem.
            TabChangedCommand?.Execute(item);
        }

        public ICommand TabChangedCommand
        {
            get { return (ICommand)GetValue(TabChangedCommandProperty); }
            set { SetValue(TabChangedCommandProperty, value); }
        }

        public static readonly BindableProperty TabChangedCommandProperty =
            BindableProperty.Create(nameof(TabChangedCommand), typeof(ICommand), typeof(MoonTabView), null);

        public ObservableCollection<MoonTabItem> TabItems
        {
            get { return (ObservableCollection<MoonTabItem>)GetValue(TabItemsProperty); }
            set { SetValue(TabItemsProperty, value); }
        }

        public static readonly BindableProperty TabItemsProperty =
            BindableProperty.Create("TabItems", typeof(ObservableCollection<MoonTabItem>), typeof(MoonTabView), null);


    }
}
