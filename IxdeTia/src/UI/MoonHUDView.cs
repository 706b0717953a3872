using Xamarin.Forms;
using IxdeTia.Extensions;

namespace IxdeTia.UI
{
    /// <summary>
    /// Moon HUD view.
    /// </summary>
    public class MoonHUDView : MoonView
    {
        #region Fields

        /// <summary>
        /// The message label.
        /// </summary>
        Label messageLabel = new Label();

        /// <summary>
        /// The dots label.
        /// </summary>
        Label dotsLabel = new Label();

        /// <summary>
        /// The image.
        /// </summary>
        Image hudImage = new Image();

        /// <summary>
        /// The activity indicator.
        /// </summary>
        ActivityIndicator activityIndicator = new ActivityIndicator();

        /// <summary>
        /// The layout.
        /// </summary>
        StackLayout layout;

        /// <summary>
        /// The count.
        /// </summary>
        int count = 0;
        #endregion

        #region Public Properties

        /// <summary>
        /// The SupressSpinner property.
        /// </summary>
        public static readonly BindableProperty SupressSpinnerProperty =
		BindableProperty.Create("SupressSpinner", typeof(bool), typeof(MoonHUDView),
								false, BindingMode.TwoWay);

        /// <summary>
        /// The Show property.
        /// </summary>
        public static readonly BindableProperty ShowProperty =
        BindableProperty.Create("Show", typeof(bool), typeof(MoonHUDView),
                                false, BindingMode.TwoWay, propertyChanged: OnShowChanged);

        /// <summary>
        /// The Message property.
        /// </summary>
        public static readonly BindableProperty MessageProperty =
        BindableProperty.Create("Message", typeof(string), typeof(MoonHUDView),
                                null, BindingMode.TwoWay, propertyChanged: OnMessageChanged);

        /// <summary>
        /// The ShowCancel property.
        /// </summary>
        public static readonly BindableProperty ShowCancelProperty =
            BindableProperty.Create("ShowCancel", typeof(bool), typeof(MoonHUDView),
                                    false, BindingMode.TwoWay, propertyChanged: OnShowCancelChanged);

        /// <summary>
        /// The CancelButton property.
        /// </summary>
        public static readonly BindableProperty CancelButtonProperty =
            BindableProperty.Create("CancelButton", typeof(MoonButton), typeof(MoonHUDView),
                                    null, BindingMode.TwoWay);

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
		public string Message
		{
			get
			{
				return (string)GetValue(MessageProperty);
			}
			set
			{ 
				SetValue(MessageProperty, value);	
			}

		}

        /// <summary>
        /// Gets or sets the cancel button.
        /// </summary>
        /// <value>The cancel button.</value>
        public MoonButton CancelButton
        {
            get
            {
                return (MoonButton)GetValue(CancelButtonProperty);
            }
            set
            {
                SetValue(CancelButtonProperty, value);
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:IxdeTia.UI.MoonHUDView"/> show cancel.
        /// </summary>
        /// <value><c>true</c> if show cancel; otherwise, <c>false</c>.</value>
        public bool ShowCancel
        {
            get
            {
                return (bool)GetValue(ShowCancelProperty);
            }
            set
            {
                SetValue(ShowCancelProperty, value);
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:IxdeTia.UI.MoonHUDView"/> is show.
        /// </summary>
        /// <value><c>true</c> if show; otherwise, <c>false</c>.</value>
        public bool Show
        {
            get
            {
                return (bool)GetValue(ShowProperty);
            }
            set
            {
                SetValue(ShowProperty, value);
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="T:IxdeTia.UI.MoonHUDView"/> supress spinner.
        /// </summary>
        /// <value><c>true</c> if supress spinner; otherwise, <c>false</c>.</value>
		public bool SupressSpinner
		{
			get
			{
				return (bool)GetValue(SupressSpinnerProperty);
			}
			set
			{ 
				SetValue(SupressSpinnerProperty, value);	
			}

		}
        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the show changed event.
        /// </summary>
        /// <param name="bo">Bo.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public static void OnShowChanged(BindableObject bo, object oldValue, object newValue)
        {
            // The direct cast throws if this handler is attached to a type other than MoonHUDView.
            var hud = (MoonHUDView)bo;

            hud.IsVisible = newValue.ToBool();
            // When SupressSpinner is true, the indicator is left untouched, so a spinner that is
            // already running keeps its state. Set SupressSpinner before toggling Show.
            if (!hud.SupressSpinner)
            {
                hud.activityIndicator.IsRunning = newValue.ToBool();
                // Inside this branch SupressSpinner is false, so this always makes the indicator
                // visible.
                hud.activityIndicator.IsVisible = !hud.SupressSpinner;
            }
        }

        /// <summary>
        /// Raises the show cancel changed event.
        /// </summary>
        /// <param name="bo">Bo.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public static void OnShowCancelChanged(BindableObject bo, object oldValue, object newValue)
        {
            var hud = (MoonHUDView)bo;

            // The cancel button is created only once, the first time ShowCancel becomes true, and
            // it is appended below the spinner. Setting ShowCancel back to false does not remove
            // or hide it. The layout is built in the constructor, so it exists by the time this
            // runs.
            if (newValue.ToBool() && hud.CancelButton.IsNull())
            {
                hud.CancelButton = new MoonButton()
                {
                    Text = " Cancel ",
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = AppSettings.MoonBluetoothColor,
                    TextColor = Color.White
                };
                hud.layout.Children.Add(hud.CancelButton);
            }

        }

        /// <summary>
        /// Raises the message changed event.
        /// </summary>
        /// <param name="bo">Bo.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public static void OnMessageChanged(BindableObject bo, object oldValue, object newValue)
        {
            var hud = (MoonHUDView)bo;
            // A null message clears the label text.
            hud.messageLabel.Text = (string)newValue;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IxdeTia.UI.MoonHUDView"/> class.
        /// </summary>
        public MoonHUDView()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        void Initialize()
        {
            // The HUD starts hidden and only appears once Show is set to true.
            this.IsVisible = false;
            // The alpha of 0.8 dims the screen behind the HUD while still letting it show through.
            this.BackgroundColor = Color.FromRgba(0, 0, 0, 0.8);

            layout = new StackLayout()
            {
                Padding = 10,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };


            // These assignments replace the instances created in the field initializers. Only the
            // new ones are added to the layout.
            hudImage = new Image
            {
                Source = ImageSource.FromFile("bluetoothlarge.png"),
                HeightRequest = 75,
                WidthRequest = 75,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center

            };

            activityIndicator = new ActivityIndicator
            {
                IsRunning = false,
                Color = (Color)Xamarin.Forms.Application.Current.Resources["Moon.OrangeColor"]
            };

            messageLabel.HorizontalOptions = LayoutOptions.Center;
            messageLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["Default.Label"];
            messageLabel.TextColor = Color.White;
            messageLabel.LineBreakMode = LineBreakMode.WordWrap;
            messageLabel.FontSize = 24.0;

            dotsLabel.HorizontalOptions = LayoutOptions.Center;
            dotsLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["Default.Label"];
            dotsLabel.TextColor = Color.White;
            dotsLabel.FontSize = 24.0;
            // The single space keeps the dots row at its height even when no dots are shown.
            dotsLabel.Text =" ";

            layout.Children.Add(hudImage);
            layout.Children.Add(messageLabel);
            layout.Children.Add(dotsLabel);
            // The child order gives the vertical order: image, message, dots, spinner, then any
            // cancel button added later.
            layout.Children.Add(activityIndicator);
            this.Content = layout;
        }
    }
}
