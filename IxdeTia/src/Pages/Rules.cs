/*
 * A view of fixed rule text built once in code: a bold heading and four explanation labels stacked
 * in a StackLayout. Each label takes the app's Default.Label style and binds its text colour to
 * this view's TextColor, so setting TextColor once recolours all of them.
 */
using IxdeTia.UI;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    /// <summary>
    /// The rules for climbing a problem on the board, as the lit holds show them; the text colour
    /// is set by the page that shows it.
    /// </summary>
    public class Rules : MoonView
    {
        /// <summary>
        /// Defaults to Color.Default, which leaves the label colour to the style or the platform.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Rules), Color.Default);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Rules()
        {
            var layout = new StackLayout { Spacing = 5 };

            layout.Children.Add(CreateLabel("RULES", FontAttributes.Bold));
            layout.Children.Add(CreateLabel("Green lights mark the start holds. Start with a hand on each, or both hands on the one start hold.", FontAttributes.None));
            layout.Children.Add(CreateLabel("Blue lights mark the holds you may use for hands and feet on the way up.", FontAttributes.None));
            layout.Children.Add(CreateLabel("Red lights mark the finish hold. The problem is done when both hands are on it, under control.", FontAttributes.None));
            layout.Children.Add(CreateLabel("Feet may use the holds the problem's foot holds setting allows.", FontAttributes.None));

            Content = layout;
        }

        /// <summary>
        /// The ?. on Application.Current gives a null style when no application is running, and as
        /// gives null when the resource is not a Style; in both cases the label keeps its default
        /// look.
        /// </summary>
        private Label CreateLabel(string text, FontAttributes attributes)
        {
            var label = new Label
            {
                Text = text,
                FontAttributes = attributes,
                Style = Application.Current?.Resources["Default.Label"] as Style
            };
            // The binding's source is this view rather than the BindingContext, so the colour
            // follows TextColor whatever context the page sets.
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            return label;
        }
    }
}
