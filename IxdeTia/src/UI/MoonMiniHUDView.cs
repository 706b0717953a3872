/*
 * Shows a dimmed overlay that starts hidden, with a dark panel in the middle holding a message
 * label above a spinner. Bindable properties drive the view. Changing Show shows or hides the
 * whole overlay and, unless SupressSpinner is set, starts or stops the spinner. The change
 * callbacks for Message and TextColor copy the new values onto the label. Initialize, called from
 * the constructor, builds the label and spinner, and the callbacks reach them through the private
 * fields.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonMiniHUDView : MoonView
	{
        public static readonly BindableProperty ShowProperty =
			BindableProperty.Create("Show", typeof(bool), typeof(MoonMiniHUDView), false, propertyChanged: OnShowChanged, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Has no change callback and is read only when Show changes, so setting it while the
		/// overlay is already shown does not stop a running spinner.
		/// </summary>
		public static readonly BindableProperty SupressSpinnerProperty =
			BindableProperty.Create("SupressSpinner", typeof(bool), typeof(MoonMiniHUDView), false, BindingMode.OneWay);

		public static readonly BindableProperty MessageProperty =
			BindableProperty.Create("Message", typeof(string), typeof(MoonMiniHUDView), null, propertyChanged: OnMessageChanged, defaultBindingMode: BindingMode.OneWay);
		
		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create("TextColor", typeof(Color), typeof(MoonMiniHUDView), Color.Black, propertyChanged: OnTextColorChanged, defaultBindingMode: BindingMode.OneWay);

        private Label messageLabel = new Label();
		/// <summary>
		/// Initialize replaces this instance with a spinner in the app's orange color, and the
		/// callbacks use whichever instance the field holds.
		/// </summary>
		private ActivityIndicator activityIndicator = new ActivityIndicator();

        public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
		}

		public string Message
		{
			get => (string)GetValue(MessageProperty);
			set => SetValue(MessageProperty, value);
		}

		public bool Show
		{
			get => (bool)GetValue(ShowProperty);
			set => SetValue(ShowProperty, value);
		}

		public bool SupressSpinner
		{
			get => (bool)GetValue(SupressSpinnerProperty);
			set => SetValue(SupressSpinnerProperty, value);
		}

		public MoonMiniHUDView()
		{
			Initialize();
		}

		public static void OnShowChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonMiniHUDView)bo;
            view.IsVisible = newValue.ToBool();

			// When SupressSpinner is true, the spinner's running and visible state is left
			// untouched.
			if (!view.SupressSpinner)
			{
				// With that setting on, the spinner is hidden and stopped on every change, whether
				// Show becomes true or false.
				if (AppSettings.IsAndroidAndAnimationsAreDisabled)
				{
					view.activityIndicator.IsVisible = false;
					view.activityIndicator.IsRunning = false;
				}
				else
				{
					view.activityIndicator.IsRunning = newValue.ToBool();
					// SupressSpinner is always false inside this branch, so the spinner is made
					// visible. When Show turns false, the spinner is hidden only because the whole
					// view becomes invisible.
					view.activityIndicator.IsVisible = !view.SupressSpinner;
				}
			}
		}

		public static void OnMessageChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonMiniHUDView)bo;
			view.messageLabel.Text = (string)newValue;
		}

        public static void OnTextColorChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonMiniHUDView)bo;
			view.messageLabel.TextColor = (Color)newValue;
		}

		void Initialize()
		{
			// Starts hidden. Leaving Show at its default of false raises no change, so only
			// setting Show to true reveals the view.
			IsVisible = false;
			// An alpha of 0.6 lets the page behind show through, and the panel's 0.8 makes it
			// stand out darker against that.
			BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);

			var layout = new MoonHUDPanel
			{
				Padding = 10,
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.8),
                Margin = 20
            };

			activityIndicator = new ActivityIndicator
			{
				IsRunning = false,
                Color = (Color)Application.Current.Resources["Moon.OrangeColor"]

            };
            messageLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            messageLabel.Style = (Style)Application.Current.Resources["Default.Label"];
			// TextColor still holds its default black here, and later values arrive through
			// OnTextColorChanged. Because the color is set after Style, the explicit color wins
			// over the style's.
			messageLabel.TextColor = TextColor;
			messageLabel.LineBreakMode = LineBreakMode.NoWrap;
			messageLabel.HorizontalTextAlignment = TextAlignment.Center;
			messageLabel.FontSize = 20;
			// The message goes first, so the spinner sits below it in the vertical panel.
			layout.Children.Add(messageLabel);
			layout.Children.Add(activityIndicator);
			Content = layout;
		}
	}
}
