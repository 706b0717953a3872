/*
 * A full-size overlay that shows a loading state or a no-matches message over the area it covers.
 * Bindable properties push their new values into privately owned child views through
 * property-changed callbacks. Show toggles a white wrapper holding the progress text and spinner,
 * ShowNoMatches toggles the message label, and TextColor recolours both labels. The two states are
 * toggled independently, so both can be visible at once, with the message label drawn on top.
 * Every callback dereferences the child views, which the constructor builds before any property
 * can change.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonLightProgressView : Grid
    {
        public static readonly BindableProperty ShowProperty =
            BindableProperty.Create(nameof(Show), typeof(bool), typeof(MoonLightProgressView), false, BindingMode.TwoWay, propertyChanged: OnShowChanged);

        public static readonly BindableProperty ShowNoMatchesProperty =
            BindableProperty.Create(nameof(ShowNoMatches), typeof(bool), typeof(MoonLightProgressView), false, BindingMode.TwoWay, propertyChanged: OnShowNoMatchesChanged);

        public static readonly BindableProperty NoMatchesTextProperty =
            BindableProperty.Create(nameof(NoMatchesText), typeof(string), typeof(MoonLightProgressView), null, BindingMode.TwoWay, propertyChanged: OnNoMatchesTextChanged);

        public static readonly BindableProperty ProgressTextProperty =
            BindableProperty.Create(nameof(ProgressText), typeof(string), typeof(MoonLightProgressView), null, BindingMode.TwoWay, propertyChanged: OnProgressTextChanged);

        /// <summary>
        /// Callbacks fire only when a value changes, so at construction Initialize reads this
        /// default directly rather than through OnTextColorChanged.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MoonLightProgressView), AppSettings.MoonGreyColor, BindingMode.TwoWay, propertyChanged: OnTextColorChanged);

        private Grid grdWrapper;
        private Label LblNoMatches = new Label();
        private Label LblProgressLabel = new Label();
        private ActivityIndicator activityIndicator = new ActivityIndicator();

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string ProgressText
        {
            get => (string)GetValue(ProgressTextProperty);
            set => SetValue(ProgressTextProperty, value);
        }

        public string NoMatchesText
        {
            get => (string)GetValue(NoMatchesTextProperty);
            set => SetValue(NoMatchesTextProperty, value);
        }

        public bool Show
        {
            get => (bool)GetValue(ShowProperty);
            set => SetValue(ShowProperty, value);
        }

        public bool ShowNoMatches
        {
            get => (bool)GetValue(ShowNoMatchesProperty);
            set => SetValue(ShowNoMatchesProperty, value);
        }

        public static void OnShowChanged(BindableObject bo, object oldValue, object newValue)
        {
            var control = (MoonLightProgressView)bo;
            // The spinner follows the same bool as the wrapper, so it stops animating whenever it
            // is hidden.
            control.grdWrapper.IsVisible = newValue.ToBool();
            control.activityIndicator.IsRunning = newValue.ToBool();
        }

        public static void OnShowNoMatchesChanged(BindableObject bo, object oldValue, object newValue)
        {
            var control = (MoonLightProgressView)bo;
            // This is independent of Show. The label fills the cell with a white background, so
            // when both are true only the message shows.
            control.LblNoMatches.IsVisible = newValue.ToBool();
        }

        public static void OnNoMatchesTextChanged(BindableObject bo, object oldValue, object newValue)
        {
            var control = (MoonLightProgressView)bo;
            // A null value leaves the label with no text.
            control.LblNoMatches.Text = (string)newValue;
        }

        public static void OnProgressTextChanged(BindableObject bo, object oldValue, object newValue)
        {
            var control = (MoonLightProgressView)bo;
            control.LblProgressLabel.Text = (string)newValue;
        }

        public static void OnTextColorChanged(BindableObject bo, object oldValue, object newValue)
        {
            var control = (MoonLightProgressView)bo;
            // Both labels always share one colour.
            control.LblNoMatches.TextColor = ((Color)newValue);
            control.LblProgressLabel.TextColor = ((Color)newValue);
        }

        public MoonLightProgressView()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Touches on the overlay are not handled by it or by its children, even while it is
            // visible.
            InputTransparent = true;

            // The wrapper starts hidden, to match Show's default of false. Its white background
            // covers the content beneath while loading.
            grdWrapper = new Grid
            {
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                IsVisible = false
            };

            // The spinner starts stopped, to match Show's default.
            activityIndicator = new ActivityIndicator
            {
                IsRunning = false,
                Color = AppSettings.MoonOrangeColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            LblNoMatches.VerticalOptions = LayoutOptions.FillAndExpand;
            LblNoMatches.HorizontalOptions = LayoutOptions.FillAndExpand;
            LblNoMatches.VerticalTextAlignment = TextAlignment.Center;
            LblNoMatches.HorizontalTextAlignment = TextAlignment.Center;
            LblNoMatches.BackgroundColor = Color.White;
            // This copies the TextColor in effect at construction; later changes arrive through
            // OnTextColorChanged.
            LblNoMatches.TextColor = TextColor;
            // Application resources must contain a "Default.Label" entry when the view is
            // constructed. The locally set TextColor above takes precedence over any colour setter
            // in that style.
            LblNoMatches.Style = (Style)Application.Current.Resources["Default.Label"];
            LblNoMatches.IsVisible = false;

            // The progress text and spinner sit side by side, 5 units apart, centred in the
            // wrapper.
            var grdProgress = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Spacing = 5 };
            LblProgressLabel.VerticalOptions = LayoutOptions.Center;
            LblProgressLabel.HorizontalOptions = LayoutOptions.Center;
            LblProgressLabel.VerticalTextAlignment = TextAlignment.Center;
            LblProgressLabel.HorizontalTextAlignment = TextAlignment.Center;
            LblProgressLabel.TextColor = TextColor;
            LblProgressLabel.Style = (Style)Application.Current.Resources["Default.Label"];

            grdProgress.Children.Add(LblProgressLabel);
            grdProgress.Children.Add(activityIndicator);

            grdWrapper.Children.Add(grdProgress);

            // Order matters: LblNoMatches is added last, so it is drawn above the wrapper in the
            // same grid cell.
            Children.Add(grdWrapper);
            Children.Add(LblNoMatches);
        }
    }
}
