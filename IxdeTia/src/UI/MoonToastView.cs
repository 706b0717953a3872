/*
 * Overlay banner that shows an icon and a message. It appears when Show becomes true and fades out
 * by itself after Delay milliseconds. When it hides, it restores full opacity and raises
 * VisibilityChanged with false. The message is copied into an inner label each time Text changes.
 */
using IxdeTia.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonToastView : MoonView
    {
        private Label messageLabel = new Label();
        private StackLayout layout;

        private Image icon;

        public static readonly BindableProperty ShowProperty = BindableProperty.Create("Show", typeof(bool), typeof(MoonToastView), false, BindingMode.OneWay,
                                                                              null, OnShowChanged);

        public event EventHandler<bool> VisibilityChanged;

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(MoonToastView), null, BindingMode.OneWay,
                                                                              null, OnTextChanged);

        /// <summary>
        /// Time in milliseconds the toast stays fully visible before it fades. The default is 2000.
        /// </summary>
        public static readonly BindableProperty DelayProperty = BindableProperty.Create("Delay", typeof(int), typeof(MoonToastView), 2000, BindingMode.OneWay,
                                                                              null, null);

        public MoonToastView()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Taps pass through to the content below, so the toast never blocks input while it is
            // on screen.
            InputTransparent = true;
            IsVisible = false;
            // Black at 80% opacity.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.8);
            HorizontalOptions = LayoutOptions.FillAndExpand;

            Padding = 5;

            layout = new StackLayout
            {
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            icon = new Image
            {
                Source = ImageSource.FromFile("first.png"),
                HeightRequest = 25,
                WidthRequest = 25,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };

            messageLabel.VerticalTextAlignment = TextAlignment.Center;

            messageLabel.VerticalOptions = LayoutOptions.Center;
            messageLabel.HorizontalOptions = LayoutOptions.Center;
            // Takes the app-wide "Default.Label" style, so that resource must exist before a toast
            // is built.
            messageLabel.Style = Application.Current.Resources["Default.Label"] as Style;
            messageLabel.TextColor = Color.White;
            messageLabel.LineBreakMode = LineBreakMode.WordWrap;

            layout.Children.Add(icon);
            layout.Children.Add(messageLabel);

            Content = layout;
        }

        public bool Show
        {
            get { return (bool)GetValue(ShowProperty); }
            set { SetValue(ShowProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// Setting Show to true makes the toast visible, waits Delay, fades it out and hides it.
        /// Setting Show to false hides it at once with no timer. With the default delay it is
        /// visible for about 2000 ms, plus a 500 ms fade.
        /// </summary>
        public static async void OnShowChanged(BindableObject bo, object oldValue, object newValue)
        {
            var toast = (MoonToastView)bo;
            toast.IsVisible = ((object)newValue).ToBool();

            if (toast.IsVisible)
            {
                await Task.Delay(toast.Delay);

                // Where Android animations are off, the toast is made invisible at once instead of
                // fading.
                if (AppSettings.IsAndroidAndAnimationsAreDisabled)
                    toast.Opacity = 0;
                else
                    await toast.FadeTo(0, 500, Easing.SinOut);

                toast.IsVisible = false;
                // Opacity goes back to 1 while the toast is hidden, so the next show starts fully
                // visible.
                toast.Opacity = 1;

                // Listeners always get false here, because the toast was just hidden.
                toast.VisibilityChanged?.Invoke(toast, toast.IsVisible);
            }
        }

        public static void OnTextChanged(BindableObject bo, object oldValue, object newValue)
        {
            var toast = (MoonToastView)bo;
            toast.messageLabel.Text = (string)newValue;
        }
    }
}
