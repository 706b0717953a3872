/*
 * Builds the small coloured badge views used for logbook attempt entries. BuildTryTemplate makes a
 * horizontal strip holding a 25x25 flash icon and a small label. The nested template classes each
 * call it with their own background, text colour and suffix. The label's text comes from a binding
 * to the item's Value property, so nothing shows until a binding context is set.
 */
using IxdeTia.UI;

using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class Logbook : MoonContentPage
    {
        /// <summary>
        /// Creates a new set of controls on every call, so each item gets its own view tree rather
        /// than sharing one instance.
        /// </summary>
        private static StackLayout BuildTryTemplate(Color background, Color textColor, string stringFormat)
        {
            // Zero padding keeps the icon flush against the coloured background's edge.
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = background,
                Padding = new Thickness(0d)
            };

            var icon = new Image
            {
                Source = "flash.png",
                Aspect = Aspect.AspectFit,
                WidthRequest = 25d,
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            layout.Children.Add(icon);

            // The grid fills the space left after the icon, giving the label room to lay out.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = textColor,
                FontSize = 10d,
                VerticalOptions = LayoutOptions.Center
            };
            // The format is applied to the bound value, so a Value of 5 with "{0}: 2nd try"
            // displays "5: 2nd try".
            label.SetBinding(Label.TextProperty, new Binding("Value", stringFormat: stringFormat));

            grid.Children.Add(label);
            layout.Children.Add(grid);
            return layout;
        }

        private sealed partial class FlashedTemplate {
            internal object LoadDataTemplate() {
                // The background is read from the application resources at call time, so that
                // resource must already be loaded.
                return BuildTryTemplate((Color)Application.Current.Resources["Moon.OrangeColor"], Color.White, "{0}: Flashed");
            }
        }
        private sealed class SecondTryTemplate {
            internal object[] parentValues;
            internal global::IxdeTia.Pages.Logbook root;
            public SecondTryTemplate()
            {
            }

            internal object LoadDataTemplate() {
                return BuildTryTemplate(Color.Green, Color.White, "{0}: 2nd try");
            }
        }
        private sealed class ThirdTryTemplate {
            internal object[] parentValues;
            internal global::IxdeTia.Pages.Logbook root;
            public ThirdTryTemplate()
            {
            }

            internal object LoadDataTemplate() {
                // Grey text is used here instead of white on the yellow background, and it is also
                // taken from the application resources.
                return BuildTryTemplate(Color.Yellow, (Color)Application.Current.Resources["Moon.GreyColor"], "{0}: 3rd try");
            }
        }
        private sealed partial class AttemptTemplate {
            internal object[] parentValues;
            internal global::IxdeTia.Pages.Logbook root;
            public AttemptTemplate()
            {
            }
        }
    }
}
