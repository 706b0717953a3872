/*
 * Builds two code-defined item templates for the user profile page. One shows a bound Value next
 * to a bound Name with a "problems" suffix; the other shows only Value with a "Flashed" suffix.
 * Both use the same orange horizontal row, with a 25x25 flash icon on the left and small white
 * labels made by the two static helpers, so the rows match. The orange colour is looked up each
 * time a row is built, checking the page's resources before the application's.
 */
using GalaSoft.MvvmLight.Command;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    /// <summary>
    /// Page used to show current user experience (Climbed problem)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfile : MoonContentPage
    {
        /// <summary>
        /// Orange colour defined in the resources.
        /// </summary>
        private Color OrangeColor
        {
            get
            {
                object value;
                // Page resources take precedence, so a page-level "Moon.OrangeColor" overrides the
                // app-wide one; either cast fails if the stored value is not a Color.
                if (Resources != null && Resources.TryGetValue("Moon.OrangeColor", out value))
                    return (Color)value;
                return (Color)Application.Current.Resources["Moon.OrangeColor"];
            }
        }

        /// <summary>
        /// Template showing a value followed by its number of problems.
        /// </summary>
        private DataTemplate CreateProblemCountTemplate()
        {
            // The lambda runs for each item the template is applied to, so every row gets its own
            // views.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = OrangeColor,
                    Padding = new Thickness(0),
                    Spacing = 5
                };

                container.Children.Add(CreateFlashImage());

                var texts = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 1
                };

                var valueLabel = CreateTemplateLabel();
                // With Value 7 and Name "6a", the two labels read "7" and ": 6a problems", shown
                // as "7: 6a problems" with one unit of spacing between them.
                valueLabel.SetBinding(Label.TextProperty, new Binding("Value"));
                texts.Children.Add(valueLabel);

                var nameLabel = CreateTemplateLabel();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: ": {0} problems"));
                texts.Children.Add(nameLabel);

                container.Children.Add(texts);
                return container;
            });
        }

        /// <summary>
        /// Template showing a value of flashed problems.
        /// </summary>
        private DataTemplate CreateFlashedTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = OrangeColor,
                    Padding = new Thickness(0)
                };

                container.Children.Add(CreateFlashImage());

                // A single-cell grid that fills the space left beside the icon, holding the one
                // label.
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var valueLabel = CreateTemplateLabel();
                // With Value 12 the label reads "12: Flashed".
                valueLabel.SetBinding(Label.TextProperty, new Binding("Value", stringFormat: "{0}: Flashed"));
                grid.Children.Add(valueLabel);

                container.Children.Add(grid);
                return container;
            });
        }

        /// <summary>
        /// Static because it uses no page state; it is called once per row, so each row gets its
        /// own Image.
        /// </summary>
        private static Image CreateFlashImage()
        {
            return new Image
            {
                Source = ImageSource.FromFile("flash.png"),
                Aspect = Aspect.AspectFit,
                WidthRequest = 25,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Shared style for every template label, so both templates render text the same way.
        /// </summary>
        private static Label CreateTemplateLabel()
        {
            return new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
                FontSize = 10,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
