/*
 * A Grid that serves as a page frame, stacking an optional fixed header, the page's main or
 * full-page content, and progress and HUD overlays, all driven by bindable properties. Most
 * properties have a change callback that pushes the new value into a child view built in the
 * constructor, so XAML values and bindings reshape the layout directly. Setting ShowHeader to true
 * builds the header from the current values of UseAsMasterDetail, ExcludeTitle, LogoSource and the
 * title texts. Content and FullPageContent choose their rows from ShowHeader at the moment they
 * are set, so header settings must come first, then ShowHeader, then content and the commands that
 * attach to header parts. The progress and HUD views join the grid once, after the first content,
 * so they are drawn above it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using IxdeTia.Extensions;

namespace IxdeTia.UI
{
    /// <summary>
    /// Rows are a platform-dependent top strip at index 0, an optional 60-unit header row inserted
    /// at index 1 by CreateHeader, and a last star row that takes the remaining height.
    /// </summary>
    public class MasterLayout : Grid
    {
        /// <summary>
        /// The view goes in the row after the header, or across every row when SpansFullHeight is
        /// true. A null value is ignored, so clearing the property leaves the previous view in
        /// place.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(MasterLayout), default(View), BindingMode.OneWay, null, OnContentChanged);
        public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create(nameof(HeaderContent), typeof(View), typeof(MasterLayout), default(View), BindingMode.OneWay, null, OnHeaderContentChanged);
        public static readonly BindableProperty FullPageContentProperty = BindableProperty.Create(nameof(FullPageContent), typeof(View), typeof(MasterLayout), default(View), BindingMode.OneWay, null, OnFullPageContentChanged);
        public static readonly BindableProperty CornerCellContentProperty = BindableProperty.Create(nameof(CornerCellContent), typeof(View), typeof(MasterLayout), default(View), BindingMode.OneWay, null, OnCornerCellContentChanged);

        /// <summary>
        /// The default is DefaultTitle. The label shows it only after CreateHeader copies Title in,
        /// because Xamarin.Forms does not raise propertyChanged for a default value.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(MasterLayout), DefaultTitle, BindingMode.OneWay, null, OnTitleChanged);
        public static readonly BindableProperty SubTitleProperty = BindableProperty.Create(nameof(SubTitle), typeof(string), typeof(MasterLayout), default(string), BindingMode.OneWay, null, OnSubTitleChanged);
        public static readonly BindableProperty SmallTitleProperty = BindableProperty.Create(nameof(SmallTitle), typeof(string), typeof(MasterLayout), default(string), BindingMode.OneWay, null, OnSmallTitleChanged);
        public static readonly BindableProperty SmallTitleTwoProperty = BindableProperty.Create(nameof(SmallTitleTwo), typeof(string), typeof(MasterLayout), default(string), BindingMode.OneWay, null, OnSmallTitleTwoChanged);

        /// <summary>
        /// The callbacks for these three commands act only on a non-null value, so setting one back
        /// to null leaves the last command attached.
        /// </summary>
        public static readonly BindableProperty MoonLogoCommandProperty = BindableProperty.Create(nameof(MoonLogoCommand), typeof(ICommand), typeof(MasterLayout), default(ICommand), BindingMode.OneWay, null, OnMoonLogoCommandChanged);
        public static readonly BindableProperty CancelProgressCommandProperty = BindableProperty.Create(nameof(CancelProgressCommand), typeof(ICommand), typeof(MasterLayout), default(ICommand), BindingMode.OneWay, null, OnCancelProgressCommandChanged);
        public static readonly BindableProperty CancelHudProgressCommandProperty = BindableProperty.Create(nameof(CancelHudProgressCommand), typeof(ICommand), typeof(MasterLayout), default(ICommand), BindingMode.OneWay, null, OnCancelHudProgressCommandChanged);

        /// <summary>
        /// Both default to false. Their callbacks run only on real changes, so the overlays keep
        /// their own initial state until the first assignment.
        /// </summary>
        public static readonly BindableProperty ShowProgressProperty = BindableProperty.Create(nameof(ShowProgress), typeof(bool), typeof(MasterLayout), false, BindingMode.OneWay, null, OnShowProgressChanged);
        public static readonly BindableProperty ShowHUDProperty = BindableProperty.Create(nameof(ShowHUD), typeof(bool), typeof(MasterLayout), false, BindingMode.OneWay, null, OnShowHUDChanged);
        /// <summary>
        /// The property is nullable, and null counts as "no header". OnContentChanged compares it
        /// with == true, so null and false give the same rows.
        /// </summary>
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool?), typeof(MasterLayout), default(bool?), BindingMode.OneWay, null, OnShowHeaderChanged);
        /// <summary>
        /// The default is Center, which matches the centered options CreateHeader sets. Only Left
        /// changes the alignment; see OnHeaderTextAlignmentChanged.
        /// </summary>
        public static readonly BindableProperty HeaderTextAlignmentProperty = BindableProperty.Create(nameof(HeaderTextAlignment), typeof(LayoutTextAlignment), typeof(MasterLayout), defaultValue: LayoutTextAlignment.Center, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: OnHeaderTextAlignmentChanged);
        /// <summary>
        /// Initialize copies this default into progressView, because its callback never fires for
        /// the default value.
        /// </summary>
        public static readonly BindableProperty ProgressMessageProperty = BindableProperty.Create(nameof(ProgressMessage), typeof(string), typeof(MasterLayout), "Please wait...", BindingMode.OneWay, null, OnProgressMessageChanged);
        public static readonly BindableProperty HUDMessageProperty = BindableProperty.Create(nameof(HUDMessage), typeof(string), typeof(MasterLayout), default(string), BindingMode.OneWay, null, OnHUDMessageChanged);
        public static readonly BindableProperty SmallIconProperty = BindableProperty.Create(nameof(SmallIcon), typeof(View), typeof(MasterLayout), default(View), BindingMode.OneWay, null, OnSmallIconChanged);
        public static readonly BindableProperty SmallTitleTextColorProperty = BindableProperty.Create(nameof(SmallTitleTextColor), typeof(Color), typeof(MasterLayout), AppSettings.MoonGreyColor, BindingMode.OneWay, null, OnSmallTitleTextColorChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MasterLayout), Color.White, BindingMode.OneWay, null, OnTextColorChanged);
        /// <summary>
        /// Initialize applies the default to BackgroundColor. The color fills the whole grid, not
        /// only the header row.
        /// </summary>
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(MasterLayout), AppSettings.MoonGreyColor, BindingMode.OneWay, null, OnHeaderBackgroundColorChanged);
        public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(MasterLayout), DefaultTitleFontSize, BindingMode.OneWay, null, OnTitleFontSizeChanged);
        /// <summary>
        /// CreateHeader reads this when it builds the logo button. Later changes go through
        /// OnLogoSourceChanged to the button that exists at that time.
        /// </summary>
        public static readonly BindableProperty LogoSourceProperty = BindableProperty.Create(nameof(LogoSource), typeof(string), typeof(MasterLayout), "homebutton.png", BindingMode.OneWay, null, OnLogoSourceChanged);
        public static readonly BindableProperty TitleTapCommandProperty = BindableProperty.Create(nameof(TitleTapCommand), typeof(ICommand), typeof(MasterLayout), default(ICommand), BindingMode.OneWay, null, OnTitleTapCommandChanged);
        /// <summary>
        /// There is no callback. CreateHeader reads the value only once, so it must be set before
        /// ShowHeader becomes true.
        /// </summary>
        public static readonly BindableProperty UseAsMasterDetailProperty = BindableProperty.Create(nameof(UseAsMasterDetail), typeof(bool), typeof(MasterLayout), default(bool), BindingMode.OneWay);

        /// <summary>
        /// OnContentChanged reads this when Content is assigned, so it must be set earlier. The
        /// same holds for ExcludeTitle and CreateHeader.
        /// </summary>
        public static readonly BindableProperty SpansFullHeightProperty = BindableProperty.Create(nameof(SpansFullHeight), typeof(bool), typeof(MasterLayout), default(bool), BindingMode.OneWay);
        public static readonly BindableProperty ExcludeTitleProperty = BindableProperty.Create(nameof(ExcludeTitle), typeof(bool), typeof(MasterLayout), default(bool), BindingMode.OneWay);
        /// <summary>
        /// HamburgerGrid_Tapped reads this at tap time, so it may be set or replaced at any point.
        /// </summary>
        public static readonly BindableProperty MenuTapCommandProperty = BindableProperty.Create(nameof(MenuTapCommand), typeof(ICommand), typeof(MasterLayout));
        private const string DefaultTitle = "IXDETIA";
        private const double DefaultTitleFontSize = 12;
        private const double DefaultProblemTitleFontSize = 12;

        /// <summary>
        /// Created only when CreateHeader runs with UseAsMasterDetail set.
        /// </summary>
        private Grid hamburgerGrid;

        /// <summary>
        /// The labels are built once in the constructor and reused by CreateHeader. Text and colors
        /// that callbacks apply before the header exists carry over into it.
        /// </summary>
        private readonly Label titlelabel, subTitlelabel, smallTitlelabel, smallTitlelabelTwo;
        /// <summary>
        /// Holds either the title stack built by CreateHeader or whatever HeaderContent supplies.
        /// The field is readonly, so it persists across header builds.
        /// </summary>
        private readonly Grid grdHeader;
        /// <summary>
        /// A horizontal row holding an optional SmallIcon followed by the vertical wrapper of
        /// subtitle labels.
        /// </summary>
        private readonly StackLayout slWrapper;
        /// <summary>
        /// CreateHeader replaces the constructor's instance, and only the new one is placed in the
        /// grid. Views added here before the header is built never appear.
        /// </summary>
        private RelativeLayout rootLayout;

        /// <summary>
        /// When the header is built without UseAsMasterDetail, CreateHeader replaces this button.
        /// Commands set on it earlier stay on the discarded instance, so MoonLogoCommand must be
        /// set after ShowHeader.
        /// </summary>
        private MoonRoundButton moonButton;
        /// <summary>
        /// Both overlays are created with the layout but enter the grid only through
        /// AddProgressView.
        /// </summary>
        private MoonProgressView progressView;
        private MoonHUDView hudView;
        /// <summary>
        /// Stays null until CreateHeader runs with ExcludeTitle false.
        /// </summary>
        private StackLayout titleStackLayout;

        /// <summary>
        /// OnHeaderTextAlignmentChanged compares the numeric value, so Left must stay the first
        /// member (value 0).
        /// </summary>
        public enum LayoutTextAlignment
        {
            Left,
            Right,
            Center
        }

        private static void OnTitleFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var masterHeader = bindable as MasterLayout;
            // This replaces the platform-specific size chosen in the constructor.
            masterHeader.titlelabel.FontSize = newValue.ToDouble();
        }

        private static void OnLogoSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var masterHeader = bindable as MasterLayout;
            // Changes the image of whichever button is current. The first image comes from
            // LogoSource inside CreateHeader.
            masterHeader.moonButton.ImageSource = new FileImageSource { File = newValue.ToString() };
        }

        private static void OnSmallTitleTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var masterHeader = bindable as MasterLayout;
            // TextColor also writes this label, so between TextColor and SmallTitleTextColor the
            // one set last decides the small title's color.
            masterHeader.smallTitlelabel.TextColor = (Color)newValue;
        }

        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var masterHeader = bindable as MasterLayout;
            // The same color goes to all four labels. Set SmallTitleTextColor afterwards to give
            // the small title a different color.
            masterHeader.titlelabel.TextColor = (Color)newValue;
            masterHeader.subTitlelabel.TextColor = (Color)newValue;
            masterHeader.smallTitlelabel.TextColor = (Color)newValue;
            masterHeader.smallTitlelabelTwo.TextColor = (Color)newValue;
        }

        private static void OnHeaderBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var masterHeader = bindable as MasterLayout;
            // The whole grid is painted, not just the header row.
            masterHeader.BackgroundColor = (Color)newValue;
        }

        private static void OnSmallIconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var masterHeader = bindable as MasterLayout;

            // A null value is ignored. Each new icon is inserted at index 0, so it appears left of
            // the title wrapper, and earlier icons are not removed.
            if (newValue.IsNotNull())
            {
                var smallIcon = newValue as View;
                masterHeader.slWrapper.Children.Insert(0, smallIcon);
            }
        }

        public String LogoSource
        {
            get { return (String)GetValue(LogoSourceProperty); }
            set { SetValue(LogoSourceProperty, value); }
        }

        public ICommand MenuTapCommand
        {
            get { return (ICommand)GetValue(MenuTapCommandProperty); }
            set { SetValue(MenuTapCommandProperty, value); }
        }

        public bool SpansFullHeight
        {
            get { return (Boolean)GetValue(SpansFullHeightProperty); }
            set { SetValue(SpansFullHeightProperty, value); }
        }

        public bool ExcludeTitle
        {
            get { return (Boolean)GetValue(ExcludeTitleProperty); }
            set { SetValue(ExcludeTitleProperty, value); }
        }

        public bool UseAsMasterDetail
        {
            get { return (Boolean)GetValue(UseAsMasterDetailProperty); }
            set { SetValue(UseAsMasterDetailProperty, value); }
        }

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color SmallTitleTextColor
        {
            get { return (Color)GetValue(SmallTitleTextColorProperty); }
            set { SetValue(SmallTitleTextColorProperty, value); }
        }


        public Color HeaderBackgroundColor
        {
            get { return (Color)GetValue(HeaderBackgroundColorProperty); }
            set { SetValue(HeaderBackgroundColorProperty, value); }
        }

        public View SmallIcon
        {
            get { return (View)GetValue(SmallIconProperty); }
            set { SetValue(SmallIconProperty, value); }
        }

        public String HUDMessage
        {
            get { return (String)GetValue(HUDMessageProperty); }
            set { SetValue(HUDMessageProperty, value); }
        }

        public String ProgressMessage
        {
            get { return (String)GetValue(ProgressMessageProperty); }
            set { SetValue(ProgressMessageProperty, value); }
        }

        public LayoutTextAlignment HeaderTextAlignment
        {
            get { return (LayoutTextAlignment)GetValue(HeaderTextAlignmentProperty); }
            set { SetValue(HeaderTextAlignmentProperty, value); }
        }

        public Boolean? ShowHeader
        {
            get { return (Boolean?)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        public View HeaderContent
        {
            get { return (View)GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public Boolean ShowProgress
        {
            get { return (Boolean)GetValue(ShowProgressProperty); }
            set { SetValue(ShowProgressProperty, value); }
        }

        public Boolean ShowHUD
        {
            get { return (Boolean)GetValue(ShowHUDProperty); }
            set { SetValue(ShowHUDProperty, value); }
        }

        public System.Windows.Input.ICommand MoonLogoCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(MoonLogoCommandProperty); }
            set { SetValue(MoonLogoCommandProperty, value); }
        }

        public System.Windows.Input.ICommand CancelProgressCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(CancelProgressCommandProperty); }
            set { SetValue(CancelProgressCommandProperty, value); }
        }

        public System.Windows.Input.ICommand CancelHudProgressCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(CancelHudProgressCommandProperty); }
            set { SetValue(CancelHudProgressCommandProperty, value); }
        }

        public System.Windows.Input.ICommand TitleTapCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(TitleTapCommandProperty); }
            set { SetValue(TitleTapCommandProperty, value); }
        }

        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public String SubTitle
        {
            get { return (String)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public String SmallTitle
        {
            get { return (String)GetValue(SmallTitleProperty); }
            set { SetValue(SmallTitleProperty, value); }
        }

        public String SmallTitleTwo
        {
            get { return (String)GetValue(SmallTitleTwoProperty); }
            set { SetValue(SmallTitleTwoProperty, value); }
        }

        public View FullPageContent
        {
            get { return (View)GetValue(FullPageContentProperty); }
            set { SetValue(FullPageContentProperty, value); }
        }

        public View CornerCellContent
        {
            get { return (View)GetValue(CornerCellContentProperty); }
            set { SetValue(CornerCellContentProperty, value); }
        }

        public static void OnShowProgressChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // The overlay shows only after AddProgressView has put it in the grid, which happens
            // when Content or FullPageContent is first set.
            header.progressView.Show = newValue.ToBool();
        }

        public static void OnShowHUDChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            header.hudView.Show = newValue.ToBool();
        }

        public static void OnProgressMessageChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            header.progressView.Message = (string)newValue;
        }

        public static void OnHUDMessageChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            header.hudView.Message = (string)newValue;
        }

        public static void OnContentChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // Any earlier Content view is removed before the new one is placed. A null value does
            // nothing, so the old view stays.
            if (newValue.IsNotNull())
            {
                var content = newValue as View;
                if (oldValue is View oldContent)
                {
                    header.Children.Remove(oldContent);
                }
                // Picks the row that holds the content: with a header the rows are strip, header,
                // star, so the content goes in row 2; without one, in row 1. For example,
                // ShowHeader true gives spanCount 2, and the overlays then span 3 rows.
                var spanCount = header.ShowHeader == true ? 2 : 1;
                if (header.SpansFullHeight)
                {
                    // Inserting at index 0 makes the content the first child, so the header and
                    // overlays, added later, are drawn over it. It starts in row 0 and spans 3
                    // rows, which covers every row when the header exists.
                    header.Children.Insert(0, content);
                    Grid.SetRow(content, 0);
                    Grid.SetRowSpan(content, 3);
                }
                else
                {
                    header.Children.Add(content);
                    Grid.SetRow(content, spanCount);
                }
                // Row 0 plus spanCount rows covers the whole grid in both cases. Only the first
                // call actually adds the overlays.
                header.AddProgressView(spanCount + 1);
            }
        }

        public static void OnHeaderContentChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                var content = newValue as View;
                // Clearing also removes the title stack that CreateHeader placed here, so the
                // supplied view fully replaces the title area.
                header.grdHeader.Children.Clear();
                header.grdHeader.Children.Add(content);
            }
        }

        public static void OnCornerCellContentChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                var content = newValue as View;
                // The view is right-aligned with a 5-unit margin and centered vertically, using
                // its WidthRequest and HeightRequest, which must therefore be set. For example, a
                // 400×60 header and a 40×30 view give x = 355 and y = 15. The view goes into the
                // current rootLayout, so set this after ShowHeader.
                header.rootLayout.Children.Add(content,
                    Constraint.RelativeToParent((p) =>
                    {
                        return p.Width - (content.WidthRequest + 5);
                    }),
                    Constraint.RelativeToParent((p) =>
                    {
                        return (p.Height - content.HeightRequest) / 2;
                    }),
                    Constraint.RelativeToParent((p) =>
                    {
                        return content.WidthRequest;
                    }),
                    Constraint.RelativeToParent((p) =>
                    {
                        return content.HeightRequest;
                    }));
            }
        }

        public static void OnShowHeaderChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // Only true builds a header. False or null leave any existing header in place, and
            // each change to true calls CreateHeader again.
            if (newValue.ToBool())
            {
                header.CreateHeader();
            }
        }

        public static void OnTitleChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // A null title leaves the previous label text.
            if (newValue.IsNotNull())
            {
                header.titlelabel.Text = (string)newValue;
                if (header.titlelabel.Text != DefaultTitle)
                {
                    if (header.titlelabel.FontSize == DefaultTitleFontSize)
                        header.titlelabel.FontSize = DefaultTitleFontSize;

                }
            }
        }

        public static void OnSubTitleChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // The label is visible only while it has non-null text. The two callbacks below follow
            // the same rule.
            if (newValue.IsNotNull())
            {
                header.subTitlelabel.Text = (string)newValue;
                header.subTitlelabel.IsVisible = true;
            }
            else
            {
                header.subTitlelabel.IsVisible = false;
            }
        }

        public static void OnSmallTitleTwoChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                header.smallTitlelabelTwo.Text = (string)newValue;
                header.smallTitlelabelTwo.IsVisible = true;
            }
            else
            {
                header.smallTitlelabelTwo.IsVisible = false;
            }
        }

        public static void OnSmallTitleChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                header.smallTitlelabel.Text = (string)newValue;
                header.smallTitlelabel.IsVisible = true;
            }
            else
            {
                header.smallTitlelabel.IsVisible = false;
            }
        }

        public static void OnHeaderTextAlignmentChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // Only Left, value 0, has an effect: the title, icon row, subtitle and first small
            // title move to Start. Choosing Right or Center afterwards does not restore the
            // centered options.
            if (newValue.ToInt32() == 0)
            {
                header.titlelabel.HorizontalOptions = header.slWrapper.HorizontalOptions = header.subTitlelabel.HorizontalOptions = header.smallTitlelabel.HorizontalOptions = LayoutOptions.Start;
            }
        }

        public static void OnMoonLogoCommandChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                // Binds to the current moonButton, which CreateHeader may replace.
                header.moonButton.Command = (ICommand)newValue;
            }
        }

        public static void OnCancelProgressCommandChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                // The first non-null command reveals the cancel button. The HUD callback below
                // does the same for hudView.
                header.progressView.ShowCancel = true;
                header.progressView.CancelButton.Command = (ICommand)newValue;
            }
        }

        public static void OnCancelHudProgressCommandChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            if (newValue.IsNotNull())
            {
                header.hudView.ShowCancel = true;
                header.hudView.CancelButton.Command = (ICommand)newValue;
            }
        }

        public static void OnFullPageContentChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MasterLayout;
            // Unlike OnContentChanged, an earlier full-page view is not removed, and the new view
            // is added after existing children, so it is drawn above them.
            var content = newValue as View;
            if (content.IsNotNull())
            {
                // The view starts at row 0 and spans every row: 3 with a header, 2 without.
                // AddProgressView receives the same span.
                var spanCount = header.ShowHeader == true ? 3 : 2;
                header.Children.Add(content);
                Grid.SetRow(content, 0);
                Grid.SetRowSpan(content, spanCount);
                header.AddProgressView(spanCount);
            }
        }

        /// <summary>
        /// Adds both overlays on the first call, detected by progressView having no parent, and
        /// does nothing afterwards. This keeps the span fixed from whichever content came first.
        /// hudView is added after progressView, so it is drawn above it.
        /// </summary>
        private void AddProgressView(int span)
        {
            if (progressView.Parent.IsNull())
            {
                Children.Add(progressView);
                Grid.SetRow(progressView, 0);
                Grid.SetRowSpan(progressView, span);
                Children.Add(hudView);
                Grid.SetRow(hudView, 0);
                Grid.SetRowSpan(hudView, span);
            }
        }

        /// <summary>
        /// Label sizes are fixed on iOS (12 for the title, 10 for the rest) and use the named Small
        /// and Micro sizes elsewhere.
        /// </summary>
        public MasterLayout()
        {
            titlelabel = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? DefaultTitleFontSize : Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            subTitlelabel = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? 10 : Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            smallTitlelabel = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? 10 : Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            smallTitlelabelTwo = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? 10 : Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            grdHeader = new Grid();
            slWrapper = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Spacing = 2,
                HorizontalOptions = LayoutOptions.Center,
            };
            rootLayout = new RelativeLayout();
            moonButton = new MoonRoundButton();
            progressView = new MoonProgressView();
            hudView = new MoonHUDView();
            // Initialize runs last because it writes to progressView, which must already exist.
            Initialize();
        }

        private void Initialize()
        {
            // Applies defaults that the property callbacks never deliver, since Xamarin.Forms
            // skips propertyChanged for default values.
            BackgroundColor = HeaderBackgroundColor;
            progressView.Message = ProgressMessage;

            RowDefinition rd = new RowDefinition();
            // iOS gets a 20-unit top row, and every other platform gets a zero-height one, so row
            // 0 is effectively empty there.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    rd.Height = 20;
                    break;
                case Device.Android:
                default:
                    rd.Height = 0;
                    break;
            }

            RowDefinitions.Add(rd);
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
        }

        private void CreateHeader()
        {
            // Inserting at index 1 pushes the star row to index 2, which is why OnContentChanged
            // uses row 2 when ShowHeader is true.
            RowDefinitions.Insert(1, new RowDefinition { Height = 60 });

            rootLayout = new RelativeLayout
            {
                HeightRequest = 60
            };

            // A master-detail header shows a hamburger menu instead of the logo button, so
            // moonButton stays the constructor's instance, outside the grid.
            if (UseAsMasterDetail)
            {
                CreateHamburger();
            }
            else
            {
                // The new 50×50 button sits at (5, 2) and takes the current LogoSource.
                moonButton = new MoonRoundButton
                {
                    ImageSource = new FileImageSource { File = LogoSource },
                    HeightRequest = 50,
                    WidthRequest = 50
                };
                rootLayout.Children.Add(moonButton,
                    Constraint.Constant(5),
                    Constraint.Constant(2),
                    Constraint.Constant(50),
                    Constraint.Constant(50));
            }

            if (!ExcludeTitle)
            {
                titleStackLayout = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };

                // Text comes from the property values at build time. Later changes arrive through
                // the change callbacks on these same label instances.
                titlelabel.Text = Title;
                titlelabel.VerticalTextAlignment = TextAlignment.Center;
                titlelabel.VerticalOptions = LayoutOptions.FillAndExpand;
                titlelabel.HorizontalOptions = LayoutOptions.Center;
                titlelabel.LineBreakMode = LineBreakMode.TailTruncation;
                // The style key must exist in Application.Current.Resources, and the style set
                // here can override the font size and text color applied earlier.
                titlelabel.Style = (Style)Application.Current.Resources["Moon.UI.Master.Title"];

                subTitlelabel.Text = SubTitle;
                subTitlelabel.VerticalOptions = LayoutOptions.Center;
                subTitlelabel.VerticalTextAlignment = TextAlignment.Center;
                subTitlelabel.HorizontalOptions = LayoutOptions.Center;
                subTitlelabel.LineBreakMode = LineBreakMode.TailTruncation;
                subTitlelabel.Style = (Style)Application.Current.Resources["Moon.UI.Master.SubTitle"];
                // The subtitle and small titles are visible only when their text is not null,
                // matching their change callbacks.
                subTitlelabel.IsVisible = SubTitle.IsNotNull();

                smallTitlelabel.Text = SmallTitle;
                smallTitlelabel.VerticalOptions = LayoutOptions.Center;
                smallTitlelabel.VerticalTextAlignment = TextAlignment.Center;
                smallTitlelabel.HorizontalOptions = LayoutOptions.Center;
                smallTitlelabel.LineBreakMode = LineBreakMode.TailTruncation;
                smallTitlelabel.Style = (Style)Application.Current.Resources["Moon.UI.Master.SmallTitle"];
                smallTitlelabel.IsVisible = SmallTitle.IsNotNull();

                smallTitlelabelTwo.Text = SmallTitleTwo;
                smallTitlelabelTwo.VerticalOptions = LayoutOptions.Center;
                smallTitlelabelTwo.VerticalTextAlignment = TextAlignment.Center;
                smallTitlelabelTwo.HorizontalOptions = LayoutOptions.Center;
                smallTitlelabelTwo.LineBreakMode = LineBreakMode.TailTruncation;
                // Reuses the first small title's style, so both small titles look alike.
                smallTitlelabelTwo.Style = smallTitlelabel.Style;
                smallTitlelabelTwo.IsVisible = SmallTitleTwo.IsNotNull();

                // The structure is: titleStackLayout stacks the title over slWrapper, and
                // slWrapper holds any SmallIcon, then a vertical wrapper with the subtitle and two
                // small titles.
                titleStackLayout.Children.Add(titlelabel);
                var titleWrapperLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = 0,
                    Spacing = 0
                };
                titleWrapperLayout.Children.Add(subTitlelabel);
                titleWrapperLayout.Children.Add(smallTitlelabel);
                titleWrapperLayout.Children.Add(smallTitlelabelTwo);
                slWrapper.Children.Add(titleWrapperLayout);
                titleStackLayout.Children.Add(slWrapper);
                grdHeader.Children.Add(titleStackLayout);

                // The title area starts at x = 65, clear of the 50-wide logo placed at x = 5, and
                // is 110 narrower than the header. For example, a 400-wide header gives a 290-wide
                // area from 65 to 355, leaving 45 units on the right for corner content.
                rootLayout.Children.Add(grdHeader, Constraint.Constant(65), Constraint.Constant(0), Constraint.RelativeToParent((p) =>
                        {
                            return p.Width - 110;
                        }),
                        Constraint.RelativeToParent((p) =>
                        {
                            return p.Height;
                        }));

            }
            // Row 1 is the 60-unit row inserted above.
            Children.Add(rootLayout);
            Grid.SetRow(rootLayout, 1);
        }

        private void TitleTouchGesture_Tapped(object sender, EventArgs e)
        {
            // The command is read at tap time and runs only if it is non-null and CanExecute(null)
            // returns true.
            if (TitleTapCommand.IsNotNull())
            {
                if (TitleTapCommand.CanExecute(null))
                {
                    TitleTapCommand.Execute(null);
                }
            }
        }

        private static void OnTitleTapCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // titleStackLayout exists only after CreateHeader has run with ExcludeTitle false, so
            // this property must be set after ShowHeader. Each change attaches one more recognizer
            // to the stack.
            var masterHeader = bindable as MasterLayout;

            TapGestureRecognizer tgrTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            masterHeader.titleStackLayout.GestureRecognizers.Add(tgrTap);
            tgrTap.Tapped += masterHeader.TitleTouchGesture_Tapped;

        }

        private void CreateHamburger()
        {
            hamburgerGrid = new Grid();
            // The menu icon is a fixed image file, left-aligned and vertically centered inside the
            // hamburger grid.
            var hamburgerImage = new Image { Source = new FileImageSource { File = "SideDrawer_Menu.png" }, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
            // Only iOS and Android get horizontal padding. Other platforms keep the Grid's
            // default.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    hamburgerGrid.Padding = new Thickness(16, 0, 8, 0);
                    break;
                case Device.Android:
                    hamburgerGrid.Padding = new Thickness(16, 0, 16, 0);
                    break;
            }

            hamburgerGrid.Children.Add(hamburgerImage);

            // The hamburger sits at (5, 6) in a 50×50 box, four units lower than the logo button
            // would be.
            rootLayout.Children.Add(hamburgerGrid,
                    Constraint.Constant(5),
                    Constraint.Constant(6),
                    Constraint.Constant(50),
                    Constraint.Constant(50));


            TapGestureRecognizer tgrTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            hamburgerGrid.GestureRecognizers.Add(tgrTap);
            tgrTap.Tapped += HamburgerGrid_Tapped;
        }

        private void HamburgerGrid_Tapped(object sender, EventArgs e)
        {
            // Same pattern as the title tap: MenuTapCommand runs only if it is non-null and
            // CanExecute(null) allows it.
            if (MenuTapCommand.IsNotNull())
            {
                if (MenuTapCommand.CanExecute(null))
                {
                    MenuTapCommand.Execute(null);
                }
            }
        }
    }
}
