/*
 * Turns a MoonButton into a circle on Android whenever it is marked as rounded and gets a non-zero
 * size. OnElementChanged caches the element as a MoonButton. Each size change then removes font
 * and view padding, picks a diameter with DetermineBestHeight, and has RoundButton write the
 * corner radius and an equal width and height back to the Forms element. The cached button must be
 * set before the first size change, because OnSizeChanged reads it.
 */
using Android.Content;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using APPEXTENSIONS = IxdeTia.Extensions;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonButton), typeof(IxdeTia.Renderers.MoonButtonRenderer))]
namespace IxdeTia.Renderers
{
    public class MoonButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Cached in OnElementChanged and read by OnSizeChanged and DetermineBestHeight.
        /// </summary>
        MoonButton moonButton;

        public MoonButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // On detach (old element set, new one null) the cached button is left unchanged.
            if (APPEXTENSIONS.ObjectExtensions.IsNotNull(e.OldElement) && APPEXTENSIONS.ObjectExtensions.IsNull(e.NewElement))
                return;

            moonButton = e.NewElement as MoonButton;
        }

        void RoundButton(double size)
        {
            var button = Element;

            // The font is adjusted against the current HeightRequest, which has to be read before
            // the lines below overwrite it with the new diameter.
            if (button.Text.IsNotEmpty())
                button.FontSize = MoonControlUtils.AdjustFontSize(((VisualElement)button).HeightRequest, size, button.FontSize);
            this.Control.Focusable = false;

            // The radius is half the diameter in integer division, so a size of 45 gives 22.
            button.CornerRadius = ((double)size).ToInt32() / 2;
            button.WidthRequest = size;
            button.HeightRequest = size;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (h > 0 && w > 0 && APPEXTENSIONS.ObjectExtensions.IsNotNull(Control) && moonButton.IsRounded)
            {
                Control.SetIncludeFontPadding(false);
                Control.SetPadding(0, 0, 0, 0);
                RoundButton(this.DetermineBestHeight(h, w));
            }
        }

        /// <summary>
        /// Returns moonButton.Height unless MatchParentHeight is set; in that case the result is
        /// the smaller of Height and the parent height (Height 60 with h 40 gives 40).
        /// </summary>
        double DetermineBestHeight(int parentHeight, int parentWidth)
        {
            if (!moonButton.MatchParentHeight)
                return moonButton.Height;

            if (parentWidth < parentHeight && parentWidth > moonButton.Height)
                return moonButton.Height;

            if (parentHeight > moonButton.Height)
                return moonButton.Height;

            return parentHeight;
        }
    }
}
