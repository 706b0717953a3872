/*
 * Bridges a MoonAutoResizeLabel element to a native DroidLabel. Each time an element is attached,
 * a new DroidLabel is built from the element's text, colour and FitToText flag and set as the
 * native control. After that, changes to the element's text and colour are copied onto it.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using static IxdeTia.Extensions.ObjectExtensions;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using XLabel = Xamarin.Forms.Label;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonAutoResizeLabel), typeof(IxdeTia.Drawing.MoonAutoResizeLabelRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonAutoResizeLabelRenderer : ViewRenderer<MoonAutoResizeLabel, DroidLabel>
    {
        /// <summary>
        /// Both are set in OnElementChanged and read by OnElementPropertyChanged, so property
        /// updates depend on an element having been attached first.
        /// </summary>
        MoonAutoResizeLabel moonAutoResizeLabel;
        DroidLabel droidLabel;

        public MoonAutoResizeLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MoonAutoResizeLabel> e)
        {
            base.OnElementChanged(e);

            // An old element with no new one means the renderer is being detached, and there is
            // nothing to build.
            if (e.OldElement.IsNotNull() && e.NewElement.IsNull())
            {
                return;
            }

            moonAutoResizeLabel = e.NewElement;

            droidLabel = new DroidLabel(Context)
            {
                Text = moonAutoResizeLabel.Text,
                TextColor = moonAutoResizeLabel.TextColor.ToAndroid(),
                FitToMaxText = moonAutoResizeLabel.FitToText,
            };

            SetNativeControl(droidLabel);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Text and TextColor are forwarded here; every change still reaches the base
            // renderer below.
            if (e.PropertyName == XLabel.TextProperty.PropertyName)
            {
                droidLabel.Text = moonAutoResizeLabel.Text;
            }

            if (e.PropertyName == XLabel.TextColorProperty.PropertyName)
            {
                droidLabel.TextColor = moonAutoResizeLabel.TextColor.ToAndroid();
            }

            base.OnElementPropertyChanged(sender, e);
        }

    }
}
