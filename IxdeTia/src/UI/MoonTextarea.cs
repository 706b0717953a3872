/*
 * Editor that caps its text at MaxLength characters by trimming the excess from the end each time
 * the text changes.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonTextarea : Editor
    {
        public MoonTextarea()
        {
            this.TextChanged += (sender, e) =>
            {
                var textarea = sender as MoonTextarea;

                // Assigning Text raises TextChanged again, so the handler repeats one character at
                // a time. With MaxLength 80, pasting 83 characters trims to 82, then 81, then 80.
                // The removed characters always come from the end, wherever the new text was
                // typed.
                if (textarea.IsNotNull() && textarea.Text.IsNotEmpty() && textarea.Text.Length > this.MaxLength)
                {
                    var text = textarea.Text;
                    textarea.Text = text.Remove(text.Length - 1);
                }
            };
        }

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(MoonTextarea), Color.Gray);

        /// <summary>
        /// Defaults to 80 characters and is enforced only by the TextChanged handler in the
        /// constructor.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MoonTextarea), 80);

        public static readonly BindableProperty MinLengthProperty =
            BindableProperty.Create(nameof(MinLength), typeof(int), typeof(MoonTextarea), 1);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public int MinLength
        {
            get { return (int)GetValue(MinLengthProperty); }
            set { SetValue(MinLengthProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

    }
}
