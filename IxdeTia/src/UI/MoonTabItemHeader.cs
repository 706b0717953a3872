/*
 * Builds a tab header as a Grid that holds a label and a thin bar in the same cell. The bindable
 * Text and TextColor properties are pushed into the private label through their change callbacks.
 * TextColor also paints the bar, so once it is set, text and bar share one color. TabItem and
 * TabView are plain auto-properties with no behaviour in this class.
 */
using Xamarin.Forms;

using IxdeTia.Extensions;

namespace IxdeTia.UI
{	
	public class MoonTabItemHeader : Grid
	{
        public MoonTabItem TabItem { get; set; }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// The default AppSettings.MoonGreyColor never reaches the label or the bar, because the
        /// change callback does not run for a default value. Until TextColor is set, both keep
        /// AppSettings.MoonLightGreyColor from the constructor.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MoonTabItemHeader), AppSettings.MoonGreyColor, propertyChanged: OnTextColorChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(MoonTabItemHeader), propertyChanged: OnTextChanged);

        public static void OnTextChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MoonTabItemHeader;
            // A null Text is ignored, so clearing Text leaves the previous caption on the label.
            if (newValue.IsNotNull())
            {
                header.label.Text = (string)newValue;
            }
        }

        public static void OnTextColorChanged(BindableObject bo, object oldValue, object newValue)
        {
            var header = bo as MoonTabItemHeader;
            if (newValue.IsNotNull())
            {
                header.label.TextColor = (Color)newValue;
                header.box.BackgroundColor = (Color)newValue;
            }
        }

        private Label label;
        private BoxView box;

        public MoonTabView TabView { get; set; }

        public MoonTabItemHeader()
        { 
            label = new Label
            {
                FontSize = 14,
                TextColor = AppSettings.MoonLightGreyColor,
                HorizontalOptions = LayoutOptions.Start
            };

            // Backgrond needs to be associated with the MoonTabItemHeader object
            // To allow for FadeIn/FadeOut Animation
            BackgroundColor = Color.Transparent;

            // Padding for the header
            Padding = 8;

            // The delineating box at the bottom of the header
            box = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 3,
                BackgroundColor = AppSettings.MoonLightGreyColor,
            };

            // Both children go into the same grid cell. The bar is added first, so the stack draws
            // over it. The stack's 8-unit bottom margin keeps the label above the 3-unit bar,
            // which is pinned to the bottom by VerticalOptions.End.
            var stack = new StackLayout()
            {
                Margin = new Thickness(0, 0, 0, 8),
				Orientation = StackOrientation.Horizontal,
                Children =
                {
                    label,
                }
            };

			// The box always at the bottom
			Children.Add(box);
            
			// The actuall header, one label inside a stacklayout
            Children.Add(stack);
        }
    }
}
