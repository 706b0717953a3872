using Xamarin.Forms;
using IxdeTia.Extensions;

namespace IxdeTia.UI
{
    /// <summary>
    /// Moon button.
    /// </summary>
    public class MoonButton : Button
    {
        #region Fields

        /// <summary>
        /// The background color.
        /// </summary>
        Color backgroundColor;

        #endregion

        #region Public properties

        /// <summary>
        /// The IsSelected property.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create("IsSelected", typeof(bool), typeof(MoonButton),
                                    false, BindingMode.TwoWay,
                                    propertyChanged: OnIsSelectedChanged);

        /// <summary>
        /// Should the state be reset?
        /// </summary>
        public static readonly BindableProperty ShouldResetStateProperty =
            BindableProperty.Create("ShouldResetState", typeof(bool), typeof(MoonButton),
                                    false, BindingMode.TwoWay,
                                    propertyChanged: OnShouldResetStateChanged);


        /// <summary>
        /// The IsRounded property.
        /// </summary>
        public static readonly BindableProperty IsRoundedProperty =
            BindableProperty.Create("IsRounded", typeof(bool), typeof(MoonButton),
                                    false, BindingMode.TwoWay);

        /// <summary>
        /// The SelectedColor property.
        /// </summary>
        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create("SelectedColor", typeof(Color), typeof(MoonButton),
                                    Color.Default, BindingMode.TwoWay);


        /// <summary>
        /// The MatchParentHeight property.
        /// </summary>
        public static readonly BindableProperty MatchParentHeightProperty =
            BindableProperty.Create("MatchParentHeight", typeof(bool), typeof(MoonButton),
                                    false, BindingMode.TwoWay);


        /// <summary>
        /// Gets or sets the match parent height.
        /// </summary>
        /// <value>The match parent height.</value>
        public bool MatchParentHeight
        {
            get
            {
                return (bool)GetValue(MatchParentHeightProperty);
            }
            set
            {
                SetValue(MatchParentHeightProperty, value);
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="T:IxdeTia.UI.MoonButton"/> should reset the state.
        /// </summary>
        /// <value><c>true</c> if should reset state; otherwise, <c>false</c>.</value>
        public bool ShouldResetState
        {
            get
            {
                return (bool)GetValue(ShouldResetStateProperty);
            }
            set
            {
                SetValue(ShouldResetStateProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:IxdeTia.UI.MoonButton"/> is rounded.
        /// </summary>
        /// <value><c>true</c> if is rounded; otherwise, <c>false</c>.</value>
        public bool IsRounded
        {
            get
            {
                return (bool)GetValue(IsRoundedProperty);
            }
            set
            {
                SetValue(IsRoundedProperty, value);
            }

        }


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:IxdeTia.UI.MoonButton"/> is selected.
        /// </summary>
        /// <value><c>true</c> if is selected; otherwise, <c>false</c>.</value>
		public bool IsSelected
		{
			get
			{
                return (bool)GetValue(IsSelectedProperty);
			}
			set
			{
                SetValue(IsSelectedProperty, value);
			}

		}

        /// <summary>
        /// Gets or sets the color of the selected.
        /// </summary>
        /// <value>The color of the selected.</value>
        public Color SelectedColor
        {
            get
            {
                return (Color)GetValue(SelectedColorProperty);
            }
            set
            {
                SetValue(SelectedColorProperty, value);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the is selected changed event.
        /// </summary>
        /// <param name="bo">Bo.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public static void OnIsSelectedChanged(BindableObject bo, object oldValue, object newValue)
        {
            // The cast with "as" yields null for any other bindable, so this handler assumes it is
            // only registered on MoonButton.
            var myTimeTextbox = bo as MoonButton;

            if (newValue.ToBool())
            {
                // The current background is saved before it is overwritten, so deselecting can
                // restore it. Setting IsSelected to true twice in a row saves the selected color
                // itself, and the original is then lost.
                myTimeTextbox.backgroundColor = (Color)myTimeTextbox.BackgroundColor;
                myTimeTextbox.BackgroundColor = myTimeTextbox.SelectedColor;
            }
            else
            {
                // Restores whatever color was saved at the last selection. If the button was never
                // selected, the field still holds the default Color value.
                myTimeTextbox.BackgroundColor = (Color)myTimeTextbox.backgroundColor;
            }
        }



        /// <summary>
        /// Raises the should reset state changed event.
        /// </summary>
        /// <param name="bo">Bo.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public static void OnShouldResetStateChanged(BindableObject bo, object oldValue, object newValue)
        {
            var myTimeTextbox = bo as MoonButton;

            // Only a true value has an effect: it forces the button into the selected state.
            // Setting this back to false does not deselect it.
            if (newValue.ToBool())
            {
                myTimeTextbox.IsSelected = true;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IxdeTia.UI.MoonButton"/> class.
        /// </summary>
        public MoonButton() : base()
        {
            // The default selected color is set here, so a value set in XAML or by binding
            // afterwards replaces it.
            this.SelectedColor = AppSettings.MoonOrangeColor;
            this.HeightRequest = 40;
        }
    }
}
