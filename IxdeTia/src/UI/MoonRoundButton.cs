/*
 * A Button that, while IsSelected is true, shows SelectedColor and optionally SelectedImage. It
 * keeps its previous background and image in two private fields and puts them back on deselection.
 * The constructor seeds SelectedColor from AppSettings.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonRoundButton : Button
    {
        // default color of the button
        Color backgroundColor;

        // default image of the button
        ImageSource imageSource;

        public static readonly BindableProperty ImagePaddingProperty =
            BindableProperty.Create(nameof(ImagePadding), typeof(int), typeof(MoonRoundButton), 0);

        public int ImagePadding
        {
            get => (int)GetValue(ImagePaddingProperty);
            set => SetValue(ImagePaddingProperty, value);
        }

        /// <summary>
        /// The change callback runs only when the value actually differs. Setting true twice
        /// therefore cannot overwrite the saved color with the selected one, and since the default
        /// is false, every restore follows a save.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(MoonRoundButton), false, propertyChanged: OnIsSelectedChanged);

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly BindableProperty SelectedColorProperty =
            BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(MoonRoundButton), Color.Default);

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }
        
        /// <summary>
        /// A plain string, assigned to ImageSource through its implicit conversion from string.
        /// </summary>
        public static readonly BindableProperty SelectedImageProperty =
            BindableProperty.Create(nameof(SelectedImage), typeof(string), typeof(MoonRoundButton), default(string));

        public string SelectedImage
        {
            get => (string)GetValue(SelectedImageProperty);
            set => SetValue(SelectedImageProperty, value);
        }

        private static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = bindable as MoonRoundButton;

            if (newValue.ToBool())
            {
                // Saving must come before overwriting, or deselecting would restore SelectedColor
                // instead of the original.
                button.backgroundColor = button.BackgroundColor;
                button.BackgroundColor = button.SelectedColor;

                // ONLY SUPPORTS EXPLICIT IMAGE AND NOT RESOURCE
                if(button.SelectedImage.IsNotNull())
                {
                    button.imageSource = button.ImageSource;
                    button.ImageSource = button.SelectedImage;
                }

                return;
            }

            // Restores the background saved on selection.
            button.BackgroundColor = button.backgroundColor;

            // ONLY SUPPORTS EXPLICIT IMAGE AND NOT RESOURCE
            if (button.SelectedImage.IsNotNull())
                button.ImageSource = button.imageSource;
        }


        public MoonRoundButton()
        {
            // Runs before any XAML or caller assignment, so those still override this color.
            SelectedColor = AppSettings.MoonOrangeColor;
        }

    }
}
