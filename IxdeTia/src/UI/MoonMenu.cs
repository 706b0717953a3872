/*
 * Builds a horizontal bar of round icon buttons whose clicks can slide out a panel of sub-buttons,
 * one row per entry. MoonMenuItem picks its image file, and a default caption when it is labelled,
 * from its ItemType. It also passes IsCollapsed changes to the MoonMenu it was added to. MoonMenu
 * reacts to each Add on its Items by giving the item a column in its button grid, with the icon in
 * row 0 and the label in row 1, and by wiring its Command to MenuItemClicked if it already has
 * sub-items. A click builds the sub-item rows in a second layout that shares the same cell,
 * positions that layout under the button and slides it vertically. Closing clears those rows, so
 * they are rebuilt on each opening, and tapping a row closes the panel before running the
 * sub-item's own command.
 */
namespace IxdeTia.UI
{
    using IxdeTia.Extensions;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// A round button that sits either in a MoonMenu's bar or, when listed in another item's Items,
    /// in a row of the slide-out panel. Its one Label instance is placed next to it in whichever
    /// layout shows it.
    /// </summary>
    public class MoonMenuItem : MoonRoundButton
    {
        /// <summary>
        /// Value names double as image names: ImageFromType lowercases the name and appends .png,
        /// so Climb loads climb.png. None is 0, and OnItemTypeChanged skips 0, so None never sets
        /// an image.
        /// </summary>
        public enum MenuItemType
        {
            None,
            Goback,
            More,
            Climb,
            LightsOn,
            Sort,
            Filter,
            Reset,
            Refresh,
            Add,
            Complete,
            Favourite,
            Moonboard,
            MyLists,
            Share,
            ShareList,
            ShareLink,
            ShareLogbook,
            Bluetooth,
            AddList,
            AddTimer,
            AddDetails,
            Custom,
            Left,
            Right,
            Rating,
            Toggle,
            Logbook,
            AddToLogbook,
            ViewLogbook,
            Summary,
            Pending,
            Setter,
            Blocked,
            Search,
            Message,
            Received,
            Timer,
            Comment,
            ClearFilter,
            Link,
            Benchmark,
            Calendar,
            Help,
            Back,
            Forward,
            Video
        }

        /// <summary>
        /// Changes go through OnItemTypeChanged, which sets the image and, for labelled items, the
        /// default caption. The caption is only chosen at that moment, so HasLabel must already be
        /// true when ItemType is set for a default caption to appear.
        /// </summary>
        public static readonly BindableProperty ItemTypeProperty =
            BindableProperty.Create(nameof(ItemType), typeof(MenuItemType), typeof(MoonMenuItem), MenuItemType.None, BindingMode.TwoWay, null, OnItemTypeChanged);

        /// <summary>
        /// Declared with new because the base class already has a member of this name. The callback
        /// below is the one that makes the menu hide or show the item.
        /// </summary>
        public static readonly new BindableProperty IsCollapsedProperty =
         BindableProperty.Create(nameof(IsCollapsed), typeof(bool), typeof(MoonMenuItem), false, BindingMode.TwoWay, null, OnIsCollapsedChanged);

        public bool IsCollapsed
        {
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }

        /// <summary>
        /// Read by MoonMenu.AddItem at the moment the item is added. Only then is the Label placed
        /// in the bar's second row, so turning this on later does not put the label there.
        /// </summary>
        public static readonly BindableProperty HasLabelProperty =
            BindableProperty.Create(nameof(HasLabel), typeof(bool), typeof(MoonMenuItem), false, BindingMode.TwoWay, null, null);

        /// <summary>
        /// A non-null value turns HasLabel on and becomes the Label text. If it is set before
        /// ItemType, no default caption is written, because ImageFromType only writes one when
        /// Label.Text is empty.
        /// </summary>
        public static readonly BindableProperty CustomTextProperty =
        BindableProperty.Create(nameof(CustomText), typeof(string), typeof(MoonMenuItem), null, BindingMode.TwoWay, null, OnCustomTextChanged);

        public string CustomText
        {
            get => (string)GetValue(CustomTextProperty);
            set => SetValue(CustomTextProperty, value);
        }

        public MenuItemType ItemType
        {
            get => (MenuItemType)GetValue(ItemTypeProperty);
            set => SetValue(ItemTypeProperty, value);
        }

        /// <summary>
        /// Sub-items shown in the slide-out panel when this item is clicked. The constructor gives
        /// every item an empty collection, and MoonMenu only wires a click command for items that
        /// already hold sub-items when they are added.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(ObservableCollection<MoonMenuItem>), typeof(MoonMenuItem), null, BindingMode.TwoWay, null, null);

        public ObservableCollection<MoonMenuItem> Items
        {
            get => (ObservableCollection<MoonMenuItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public bool HasLabel
        {
            get => (bool)GetValue(HasLabelProperty);
            set => SetValue(HasLabelProperty, value);
        }

        /// <summary>
        /// Created once in the constructor and then reused: AddItem puts it in the bar's label row,
        /// and CreateSubMenuItem puts it beside the button in a panel row.
        /// </summary>
        public Label Label { get; set; }

        /// <summary>
        /// Set by MoonMenu.CreateMenuItem for top-level items only. It stays null for sub-items, so
        /// their IsCollapsed changes do nothing.
        /// </summary>
        public MoonMenu ParentMenu { get; set; }

        /// <summary>
        /// Needs ParentMenu set, which happens only once the item is added to a MoonMenu; a value
        /// set before that is applied when the item is added.
        /// </summary>
        public static new void OnIsCollapsedChanged(BindableObject bo, object oldValue, object newValue)
        {
            MoonMenuItem item = bo as MoonMenuItem;

            if (item.ParentMenu.IsNull())
            {
                return;
            }

            // HideItem and ShowItem only change the width of the item's column, so the item keeps
            // its column index and position while collapsed.
            if (item.IsCollapsed)
            {
                item.ParentMenu.HideItem(item);
            }
            else
            {
                item.ParentMenu.ShowItem(item);
            }
        }

        public static void OnItemTypeChanged(BindableObject bo, object oldValue, object newValue)
        {
            MoonMenuItem item = bo as MoonMenuItem;

            // Zero is MenuItemType.None, so changing back to None leaves the previous image in
            // place.
            if (newValue.ToInt32() != 0)
            {
                item.ImageSource = item.ImageFromType();
            }
        }

        public static void OnCustomTextChanged(BindableObject bo, object oldValue, object newValue)
        {
            MoonMenuItem item = bo as MoonMenuItem;

            // Null is ignored, so clearing CustomText keeps the old caption, and HasLabel stays
            // true.
            if (newValue.IsNotNull())
            {
                item.HasLabel = true;
                item.Label.Text = (string)newValue;
            }
        }

        public MoonMenuItem() // constructor
        {
            // A 9-point, single-line, centred label; its text is filled in later by CustomText or
            // ImageFromType.
            this.Label = new Label()
            {
                FontSize = 9,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = AppSettings.MoonGreyColor,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };

            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            // A fixed 36 by 36 button, smaller than the 40-unit height of the bar and of the panel
            // rows.
            this.WidthRequest = 36;
            this.HeightRequest = 36;
            // Orange by default. MoonMenu overwrites BackgroundColor with SelectedColor or its
            // ButtonColor when the item is added to its Items.
            this.BackgroundColor = AppSettings.MoonOrangeColor;
            this.BorderColor = AppSettings.MoonOrangeColor;
            this.Items = new ObservableCollection<MoonMenuItem>();
        }

        /// <summary>
        /// Returns the image for the current ItemType. As a side effect it writes a default caption
        /// when HasLabel is set and the label is still empty; types with no case below keep an
        /// empty label.
        /// </summary>
        private FileImageSource ImageFromType()
        {
            MenuItemType itemType = this.ItemType;

            if (this.HasLabel && this.Label.Text.IsEmpty())
            {
                switch (itemType)
                {
                    case MenuItemType.Benchmark:
                        this.Label.Text = "BENCHMARKS";
                        break;

                    case MenuItemType.Timer:
                        this.Label.Text = "TIMERS";
                        break;

                    case MenuItemType.Calendar:
                        this.Label.Text = "FILTER";
                        break;

                    case MenuItemType.AddList:
                        this.Label.Text = "ADD LIST";
                        break;

                    case MenuItemType.Add:
                        this.Label.Text = "ADD NEW PROBLEM";
                        break;

                    case MenuItemType.AddDetails:
                        this.Label.Text = "DETAILS";
                        break;

                    case MenuItemType.AddTimer:
                        this.Label.Text = "ADD";
                        break;

                    case MenuItemType.Climb:
                        this.Label.Text = "BROWSE ALL PROBLEMS";
                        break;

                    case MenuItemType.Complete:
                        this.Label.Text = "COMPLETE";
                        break;

                    case MenuItemType.Favourite:
                        this.Label.Text = "ADD TO LIST";
                        break;

                    case MenuItemType.Filter:
                    case MenuItemType.Sort:
                        this.Label.Text = "FILTER";
                        break;

                    case MenuItemType.Goback:
                        this.Label.Text = "BACK";
                        break;

                    case MenuItemType.LightsOn:
                        this.Label.Text = "LIGHT UP";
                        break;

                    case MenuItemType.Link:
                        this.Label.Text = "SHARE LINK";
                        break;

                    // More gets no caption. It takes the toolbar background colour from the
                    // application resources instead, and the resource indexer throws if that key
                    // is missing.
                    case MenuItemType.More:
                        this.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["Moon.UI.Toolbar.BackgroundColor"];
                        break;

                    case MenuItemType.MyLists:
                        this.Label.Text = "MY LISTS";
                        break;

                    case MenuItemType.Refresh:
                        this.Label.Text = "REFRESH";
                        break;

                    case MenuItemType.Reset:
                        this.Label.Text = "RESET";
                        break;

                    case MenuItemType.Search:
                        this.Label.Text = "SEARCH";
                        break;

                    case MenuItemType.Share:
                        this.Label.Text = "SHARE";
                        break;

                    // ShareList and ShareLogbook use the Share image by replacing the local type.
                    // That replacement sits inside the labelled branch, so an unlabelled ShareList
                    // loads sharelist.png.
                    case MenuItemType.ShareList:
                        this.Label.Text = "SHARE LIST";
                        itemType = MenuItemType.Share;
                        break;

                    case MenuItemType.ShareLogbook:
                        this.Label.Text = "SHARE CHART";
                        itemType = MenuItemType.Share;
                        break;

                    case MenuItemType.AddToLogbook:
                        this.Label.Text = "ADD TO LOGBOOK";
                        break;

                    case MenuItemType.ViewLogbook:
                        this.Label.Text = "VIEW LOGBOOK";
                        break;

                    case MenuItemType.Summary:
                        this.Label.Text = "SUMMARY";
                        break;

                    case MenuItemType.Pending:
                        this.Label.Text = "PENDING";
                        break;

                    case MenuItemType.Setter:
                        this.Label.Text = "CONTACTS";
                        break;

                    case MenuItemType.ClearFilter:
                        this.Label.Text = "CLEAR";
                        break;

                    case MenuItemType.Blocked:
                        this.Label.Text = "BLOCKED";
                        break;

                    case MenuItemType.Message:
                        this.Label.Text = "MESSAGES";
                        break;

                    case MenuItemType.Received:
                        this.Label.Text = "SHARED LISTS";
                        break;

                    case MenuItemType.Comment:
                        this.Label.Text = "COMMENTS";
                        break;

                    case MenuItemType.Help:
                        this.Label.Text = "HELP";
                        break;

                    case MenuItemType.Back:
                        this.Label.Text = "BACK";
                        break;

                    case MenuItemType.Forward:
                        this.Label.Text = "FORWARD";
                        break;

                    case MenuItemType.Video:
                        this.Label.Text = "BETA";
                        break;
                }
            }

            // Example: a labelled Favourite gets the caption ADD TO LIST and the file
            // favourite.png, and a labelled ShareList gets share.png.
            return new FileImageSource() { File = itemType.ToString().ToLower() + ".png" };
        }
    }

    /// <summary>
    /// A custom horizontal menu with expandable buttons.
    /// </summary>
    public class MoonMenu : Grid
    {
        /// <summary>
        /// Each Add to this collection places the item in the bar. Remove, Replace and Reset
        /// actions are ignored, so the handler takes no items out of the bar.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(ObservableCollection<MoonMenuItem>), typeof(MoonMenu), null, BindingMode.TwoWay, null, null);

        /// <summary>
        /// The default of 40 matches the height Initialize gives grdLayout, because the changed
        /// callback does not run for the default value.
        /// </summary>
        public static readonly BindableProperty MenuHeightRequestProperty =
            BindableProperty.Create(nameof(MenuHeightRequest), typeof(double), typeof(MoonMenu), 40d, BindingMode.TwoWay, null, OnMenuHeightRequestChanged);

        /// <summary>
        /// Read only when an item is added, so changing it later does not recolour buttons already
        /// in the bar.
        /// </summary>
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(MoonMenu), AppSettings.MoonOrangeColor, BindingMode.TwoWay, null, null);

        /// <summary>
        /// True stretches the button grid across the menu; false centres it at its own width.
        /// </summary>
        public static readonly BindableProperty FullWidthProperty =
          BindableProperty.Create(nameof(FullWidth), typeof(bool), typeof(MoonMenu), false, BindingMode.TwoWay, null, OnFullWidthChanged);

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }

        /// <summary>
        /// The height of the Collapsed Menu
        /// </summary>
        public double MenuHeightRequest
        {
            // Setting this only changes the button grid's height; panel rows keep their fixed
            // height of 40.
            get => (double)GetValue(MenuHeightRequestProperty);
            set => SetValue(MenuHeightRequestProperty, value);
        }

        public static void OnMenuHeightRequestChanged(BindableObject bo, object oldValue, object newValue)
        {
            ((VisualElement)((MoonMenu)bo).grdLayout).HeightRequest = newValue.ToDouble();
        }

        public static void OnFullWidthChanged(BindableObject bo, object oldValue, object newValue)
        {
            MoonMenu menu = bo as MoonMenu;
            // Writing back the value the property already holds does not raise this callback
            // again.
            menu.FullWidth = newValue.ToBool();
            ((View)menu.grdLayout).HorizontalOptions = menu.FullWidth ? LayoutOptions.FillAndExpand : LayoutOptions.Center;
        }

        public bool FullWidth
        {
            get => (bool)GetValue(FullWidthProperty);
            set => SetValue(FullWidthProperty, value);
        }

        public ObservableCollection<MoonMenuItem> Items
        {
            get => (ObservableCollection<MoonMenuItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Holds the top-level buttons, one star-width column per item, with icons in row 0 and
        /// labels in row 1.
        /// </summary>
        private Grid grdLayout = new Grid();
        /// <summary>
        /// Holds the slide-out rows for the selected item's sub-items. It shares the menu's single
        /// cell with grdLayout and is moved with TranslationX and TranslationY rather than by
        /// layout.
        /// </summary>
        private StackLayout rootStackLayout = new StackLayout();

        #region Attributes

        /// <summary>
        /// True after an opening animation and false after a closing one; MenuItemClicked passes it
        /// back so the next toggle goes the other way.
        /// </summary>
        private bool isExpanded = false;
        /// <summary>
        /// Guards ToggleMenuAsync: a toggle requested while an animation runs is dropped, not
        /// queued.
        /// </summary>
        private bool isAnimating = false;

        /// <summary>
        /// The top-level item whose sub-items the panel showed last; it stays set after the panel
        /// closes.
        /// </summary>
        private MoonMenuItem selectedItem = null;

        /// <summary>
        /// Created on first use by ClickCommand and then shared.
        /// </summary>
        private ICommand clickCommand = null;

        #endregion Attributes

        /// <summary>
        /// Constructor.
        /// </summary>
        public MoonMenu()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.Items = new ObservableCollection<MoonMenuItem>();

            // The handler is attached to this particular collection instance, so a different
            // collection assigned to Items later is not observed.
            this.Items.CollectionChanged += (sender, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    // Only the first new item is handled. ObservableCollection.Add raises one
                    // event per item, so single adds are each covered.
                    var newMenuItem = (MoonMenuItem)e.NewItems[0];

                    newMenuItem.BackgroundColor = newMenuItem.IsSelected ? newMenuItem.SelectedColor : this.ButtonColor;

                    CreateMenuItem(newMenuItem);
                }
            };

            // The menu and the grid take the toolbar colour from the application resources.
            // grdLayout copies the value once, so later changes to this BackgroundColor do not
            // reach it.
            this.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["Moon.UI.Toolbar.BackgroundColor"];
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Padding = 0;
            this.Margin = 0;
            this.grdLayout.Padding = new Thickness(5, 2, 5, 0);
            this.grdLayout.HorizontalOptions = LayoutOptions.Center;
            this.grdLayout.HeightRequest = 40;
            this.grdLayout.ColumnSpacing = 5;
            this.grdLayout.InputTransparent = false;
            this.grdLayout.BackgroundColor = this.BackgroundColor;
            // Row 0 takes the remaining height for icons. Row 1 is sized to the labels and has no
            // height when no item has a label.
            this.grdLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            this.grdLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // Both children sit in the same cell, so the panel overlays the bar; it is added last,
            // so it draws on top.
            this.Children.Add(this.grdLayout);
            this.Children.Add(this.rootStackLayout);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // On each size allocation with a positive height, the panel is shifted down by the
            // menu's full height, which is its closed position. When Android animations are
            // disabled, this step is skipped.
            if (this.Height > 0 && !AppSettings.IsAndroidAndAnimationsAreDisabled)
            {
                this.rootStackLayout.TranslationY = this.Height;
            }
        }

        /// <summary>
        /// Hide a specified item
        /// </summary>
        /// <param name="it">MenuItemIcon to hide</param>
        public void HideItem(MoonMenuItem it)
        {
            if (this.grdLayout.Children.Contains(it))
            {
                // Hides by zeroing the width of the column the item sits in.
                this.grdLayout.ColumnDefinitions[Grid.GetColumn(it)].Width = 0;
            }
        }

        /// <summary>
        /// Show a specified item
        /// </summary>
        /// <param name="it">MenuItemIcon to show</param>
        public void ShowItem(MoonMenuItem it)
        {
            // Restores the item's column to star width.
            if (this.grdLayout.Children.Contains(it))
            {
                this.grdLayout.ColumnDefinitions[Grid.GetColumn(it)].Width = GridLength.Star;
            }
        }

        /// <summary>
        /// Adds an item to the control.
        /// </summary>
        /// <param name="it"></param>
        public void AddItem(MoonMenuItem it)
        {
            // Each item gets a new column at the end, so bar order follows the order of adds; for
            // example, the third item goes in column 2.
            this.grdLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            this.grdLayout.Children.Add(it);
            Grid.SetColumn(it, this.grdLayout.ColumnDefinitions.Count - 1);
            Grid.SetRow(it, 0);

            if (it.HasLabel)
            {
                this.grdLayout.Children.Add(it.Label);
                Grid.SetColumn(it.Label, this.grdLayout.ColumnDefinitions.Count - 1);
                Grid.SetRow(it.Label, 1);
            }

            // Only an item that already contains sub-items gets a click command and the watcher
            // below. An item whose sub-items are added later gets neither from the menu.
            if (it.Items.Count > 0)
            {
                // When a further sub-item arrives with no visual parent, the top-level item
                // holding it, found by GetParentMenuItem, gets ClickCommand, but only if it has no
                // command yet.
                it.Items.CollectionChanged += (sender, e) =>
                {
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                    {
                        var newMenuItem = (MoonMenuItem)e.NewItems[0];

                        if (newMenuItem.Parent.IsNull())
                        {
                            var parent = this.GetParentMenuItem(newMenuItem);

                            if (parent.Command.IsNull())
                            {
                                parent.Command = ClickCommand;
                                parent.CommandParameter = parent;
                            }
                        }
                    }
                };

                // The item passes itself as the command parameter, so MenuItemClicked receives the
                // item whose sub-items it should show.
                it.CommandParameter = it;
                it.Command = new Command<MoonMenuItem>(async (mi) => await this.MenuItemClicked(mi).ConfigureAwait(false));
            }
        }

        void CreateMenuItem(MoonMenuItem it)
        {
            // ParentMenu is set before AddItem, so the IsCollapsed callback can reach this menu
            // from now on; the value stored before adding is applied right after.
            it.ParentMenu = this;
            this.AddItem(it);

            if (it.IsCollapsed)
            {
                this.HideItem(it);
            }
        }

        /// <summary>
        /// One command for the whole menu; it runs MenuItemClicked with the item passed as the
        /// parameter.
        /// </summary>
        ICommand ClickCommand
        {
            get
            {
                return this.clickCommand ?? (this.clickCommand = new Command<MoonMenuItem>(async (moonMenuItem) => await this.MenuItemClicked(moonMenuItem).ConfigureAwait(false)));
            }
        }

        /// <summary>
        /// Three cases. For a different item, the previous item's panel is closed and its rows
        /// cleared, then the new item's rows are built and shown. For the same item while open,
        /// isExpanded is true and the rows exist, so the call closes the panel without rebuilding.
        /// For the same item while closed, the rows were cleared, so they are rebuilt and shown.
        /// </summary>
        public async Task MenuItemClicked(MoonMenuItem moonMenuItem)
        {
            if (moonMenuItem != this.selectedItem)
            {
                if (this.selectedItem.IsNotNull())
                {
                    await this.ToggleMenuAsync(this.selectedItem, false, true);
                }

                await this.ToggleMenuAsync(moonMenuItem);
                this.selectedItem = moonMenuItem;
            }
            else
            {
                await this.ToggleMenuAsync(this.selectedItem, this.rootStackLayout.Children.Count == 0, this.isExpanded);
            }
        }

        /// <summary>
        /// createItems builds the sub-item rows and positions the panel horizontally. expanded says
        /// whether the panel is open now, so true closes it and false opens it.
        /// </summary>
        private async Task ToggleMenuAsync(MoonMenuItem moonMenuItem, bool createItems = true, bool expanded = false)
        {
            if (this.isAnimating)
            {
                return;
            }

            try
            {
                this.isAnimating = true;

                // Only compared with 0: top 0 means closing, with the panel moved down by the menu
                // height, and 40 means opening, with the panel moved to 0.
                var top = expanded ? 0 : 40;

                double lastWidth = 0;
                double xPosition = 0;

                if (createItems)
                {
                    this.CreateSubMenuItems(moonMenuItem);
                    double translateToX = 0;

                    this.rootStackLayout.TranslationX = translateToX;

                    this.rootStackLayout.TranslationX = translateToX;

                    // Starts the panel's left edge one column spacing left of the clicked button,
                    // in the menu's coordinates.
                    var proposedX = this.grdLayout.X + moonMenuItem.X - this.grdLayout.ColumnSpacing;

                    moonMenuItem.Items.ForEach(it =>
                    {
                        var sl = it.Parent as StackLayout;
                        // A row 100 wide or less, including one not yet measured, counts as 180; a
                        // wider row counts as its width plus 30.
                        var width = sl.Width <= 100 ? 180 : sl.Width + 30;

                        // If the panel would run past the menu's right edge, it is pulled left to
                        // end one column spacing inside that edge. Example: menu 360 wide,
                        // proposedX 295, row width 180; 475 is greater than 360, so the panel
                        // moves to 360 - 180 - 5 = 175.
                        translateToX = proposedX + width > this.Width ? this.Width - width - this.grdLayout.ColumnSpacing : proposedX;

                        // The leftmost position over all rows wins, so the row that needs the most
                        // room decides. A result of exactly 0 is replaced by the next row's value,
                        // because 0 also means that no value has been chosen yet.
                        if (translateToX < xPosition || xPosition == 0)
                        {
                            xPosition = translateToX;
                            lastWidth = width;
                            this.rootStackLayout.TranslationX = translateToX;
                        }
                    });
                }

                // With Android animations off, the panel jumps to its end position; otherwise it
                // slides there over 150 ms.
                if (AppSettings.IsAndroidAndAnimationsAreDisabled)
                {
                    this.rootStackLayout.TranslationY = top == 0 ? this.Height : 0;
                }
                else
                {
                    await this.rootStackLayout.TranslateTo(this.rootStackLayout.TranslationX, top == 0 ? this.Height : 0, 150U, Easing.SinInOut);
                }

                this.isExpanded = !expanded;

                // Closing removes the rows. That makes MenuItemClicked rebuild them on the next
                // opening and lets the sub-items be placed into new rows.
                if (expanded)
                {
                    this.rootStackLayout.Children.Clear();
                }
            }
            finally
            {
                // Reset in finally, so an exception during layout or animation does not block
                // every later toggle.
                this.isAnimating = false;
            }
        }

        private void CreateSubMenuItems(MoonMenuItem it)
        {
            it.Items.ForEach(si => { this.CreateSubMenuItem(si); });
        }

        private void CreateSubMenuItem(MoonMenuItem si)
        {
            // Each sub-item gets its own horizontal row holding its button followed by its Label;
            // adding them to the row moves both out of any earlier row.
            var mil = new MoonMenuItemsLayout()
            {
                HeightRequest = 40,
                BackgroundColor = AppSettings.MoonLightGreyColor,
                Padding = new Thickness(5)
            };

            var tapGesture = new TapGestureRecognizer()
            {
                CommandParameter = si.CommandParameter,
                NumberOfTapsRequired = 1
            };

            // The handler does not use the recognizer's CommandParameter; it reads the sub-item's
            // own command and parameter when the row is tapped.
            tapGesture.Tapped += this.TapGesture_Tapped;

            mil.Children.Add(si);
            mil.Children.Add(si.Label);
            mil.GestureRecognizers.Add(tapGesture);

            this.rootStackLayout.Children.Add(mil);
        }

        /// <summary>
        /// Runs for taps on a row. The row's first MoonMenuItem is the sub-item, and its top-level
        /// owner is looked up so the panel can be closed. The command and parameter are read before
        /// closing, which clears the rows, and the command runs afterwards only if CanExecute
        /// allows it.
        /// </summary>
        private async void TapGesture_Tapped(object sender, EventArgs e)
        {
            MoonMenuItem msi = (from item in ((StackLayout)sender).Children.OfType<MoonMenuItem>() select item).First();
            MoonMenuItem mi = this.GetParentMenuItem(msi);
            ICommand command = msi.Command;
            object param = msi.CommandParameter;

            await this.ToggleMenuAsync(mi, false, true);

            if (command.IsNotNull())
            {
                if (command.CanExecute(param))
                {
                    command.Execute(param);
                }
            }
        }

        /// <summary>
        /// Linear search of the top-level items for the first one whose Items contains the given
        /// item. Returns null when none does, for example when given a top-level item itself.
        /// </summary>
        private MoonMenuItem GetParentMenuItem(MoonMenuItem item)
        {
            MoonMenuItem itemFound = null;

            for (int i = 0; i < this.Items.Count; i++)
            {
                if (this.Items[i].Items.Contains(item))
                {
                    itemFound = this.Items[i];
                    break;
                }
            }

            return itemFound;
        }
    }

    /// <summary>
    /// A Button whose only change is a requested height of 50.
    /// </summary>
    public class MoonMenuButton : Button
    {
        public MoonMenuButton()
        {
            this.HeightRequest = 50;
        }
    }

    /// <summary>
    /// Row type for the slide-out panel: children run left to right, and the row keeps to the start
    /// side instead of filling the panel's width.
    /// </summary>
    public class MoonMenuItemsLayout : StackLayout
    {
        public MoonMenuItemsLayout()
        {
            this.Orientation = StackOrientation.Horizontal;
            this.HorizontalOptions = LayoutOptions.Start;
        }
    }
}
