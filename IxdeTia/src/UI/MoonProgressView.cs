/*
 * Shows an opaque white overlay, hidden by default, with an image, a message label and a spinner
 * stacked in the middle. An optional Cancel button can sit below them. Show shows or hides the
 * overlay and, unless SupressSpinner is set, the spinner. The change callbacks for Message and
 * TextColor copy the new values onto the label. ShowCancel adds or removes a newly built button in
 * the shared layout field. It also places that button in CancelButton, so callers can wire it up
 * after each change to true.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonProgressView : MoonView
	{
        public static readonly BindableProperty ShowProperty =
			BindableProperty.Create("Show", typeof(bool), typeof(MoonProgressView), false, propertyChanged: OnShowChanged, defaultBindingMode: BindingMode.OneWay);
        
        /// <summary>
        /// Each change to true builds a new button, so handlers attached to an earlier CancelButton
        /// instance do not carry over to the new one.
        /// </summary>
        public static readonly BindableProperty ShowCancelProperty =
			BindableProperty.Create("ShowCancel", typeof(bool), typeof(MoonProgressView), false, propertyChanged: OnShowCancelChanged, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Read only when Show changes, so setting it later does not stop a spinner that is already
		/// running.
		/// </summary>
		public static readonly BindableProperty SupressSpinnerProperty =
			BindableProperty.Create("SupressSpinner", typeof(bool), typeof(MoonProgressView), false, BindingMode.OneWay);

		public static readonly BindableProperty MessageProperty =
			BindableProperty.Create("Message", typeof(string), typeof(MoonProgressView), null, propertyChanged: OnMessageChanged, defaultBindingMode: BindingMode.OneWay);
		
		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create("TextColor", typeof(Color), typeof(MoonProgressView), Color.Black, propertyChanged: OnTextColorChanged, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Holds the button OnShowCancelChanged last built. Setting it directly does not place a
		/// button in the layout.
		/// </summary>
		public static readonly BindableProperty CancelButtonProperty =
			BindableProperty.Create("CancelButton", typeof(MoonButton), typeof(MoonProgressView), null, BindingMode.OneWay);

		private Image image;
		/// <summary>
		/// Kept in a field because OnShowCancelChanged adds and removes the button in this layout
		/// after construction.
		/// </summary>
		private StackLayout layout = new StackLayout();
        private Label messageLabel = new Label();
		private ActivityIndicator activityIndicator = new ActivityIndicator();

        public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
		}

        public MoonButton CancelButton
		{
			get { return (MoonButton)GetValue(CancelButtonProperty); }
			set { SetValue(CancelButtonProperty, value); }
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

		public bool ShowCancel
		{
			get => (bool)GetValue(ShowCancelProperty);
			set => SetValue(ShowCancelProperty, value);
		}

		public bool SupressSpinner
		{
			get => (bool)GetValue(SupressSpinnerProperty);
			set => SetValue(SupressSpinnerProperty, value);
		}

		public MoonProgressView()
		{
			Initialize();
		}

		public static void OnShowChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonProgressView)bo;
            view.IsVisible = newValue.ToBool();

			// When SupressSpinner is true, the spinner's state is left untouched.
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
                    // SupressSpinner is always false inside this branch, so the spinner is made
                    // visible. When Show turns false, the spinner is hidden only because the whole
                    // view becomes invisible.
                    view.activityIndicator.IsVisible = !view.SupressSpinner;
                    view.activityIndicator.IsRunning = newValue.ToBool();
                }
			}
		}

		/// <summary>
		/// Each change to true builds a new button and appends it below the spinner. The button is
		/// stored in CancelButton so callers can attach handlers to it. Any previous button is
		/// removed first, so a change to false leaves no button.
		/// </summary>
		public static void OnShowCancelChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonProgressView)bo;
			if (view.CancelButton != null)
				view.layout.Children.Remove(view.CancelButton);
			if (newValue.ToBool())
			{
                view.CancelButton = new MoonButton
				{
					Text = " Cancel ",
					HorizontalOptions = LayoutOptions.Center
				};
                view.layout.Children.Add(view.CancelButton);
			}
		}

		public static void OnMessageChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonProgressView)bo;
            view.messageLabel.Text = (string)newValue;
		}

        public static void OnTextColorChanged(BindableObject bo, object oldValue, object newValue)
		{
			var view = (MoonProgressView)bo;
			view.messageLabel.TextColor = (Color)newValue;
		}

		void Initialize()
		{
			// An opaque white background hides the page beneath it completely, unlike the mini
			// HUD's see-through dimming.
			BackgroundColor = Color.White;
			IsVisible = false;
            layout.Orientation = StackOrientation.Vertical;
			layout.VerticalOptions = LayoutOptions.Center;
			layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            image = new Image
            {              
				Source = ImageSource.FromFile("progressimage.png"),
				HorizontalOptions = LayoutOptions.Center
			};

			activityIndicator = new ActivityIndicator
			{
				IsRunning = false,
				Color = AppSettings.MoonOrangeColor
			};
			messageLabel.LineBreakMode = LineBreakMode.NoWrap;
			messageLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
			messageLabel.HorizontalTextAlignment = TextAlignment.Center;
            // TextColor is not copied to the label here, so the label shows the style's color
            // until TextColor is changed away from its default black.
            messageLabel.Style = (Style)Application.Current.Resources["Default.Label"];
			messageLabel.FontSize = 24;
			
            // This order fixes the stack from top to bottom: image, message, spinner. A Cancel
            // button is appended after them.
            layout.Children.Add(image);
			layout.Children.Add(messageLabel);
			layout.Children.Add(activityIndicator);
			Content = layout;
		}
	}
}
