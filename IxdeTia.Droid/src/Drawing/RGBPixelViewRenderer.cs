/*
 * Android renderer that draws an RGBPixelView with an RGBPixelDrawView. It copies fill colour and
 * hollow state when the control is created, and again whenever either property changes, then
 * invalidates the control so it redraws.
 */
using Android.Content;
using IxdeTia.DrawViews;
using IxdeTia.Drawing;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RGBPixelView), typeof(RGBPixelViewRenderer))]
namespace IxdeTia.Drawing
{
    public class RGBPixelViewRenderer : ViewRenderer<RGBPixelView, RGBPixelDrawView>
    {
        public RGBPixelViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RGBPixelView> e)
        {
            base.OnElementChanged(e);

            // Only a first element creates the native control; replacements and removals leave it
            // as it is.
            if (e.OldElement.IsNotNull() || Element.IsNull())
            {
                return;
            }              

            var drawable = new RGBPixelDrawView(Context);
            drawable.FillColor = Element.FillColor.ToAndroid();
            drawable.Hollow = Element.Hollow;

            SetNativeControl(drawable);
        }

        void Element_RGBPixelDidChangeHollow(object sender, bool e)
        {
            Control.Hollow = e;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == RGBPixelView.FillColorProperty.PropertyName || e.PropertyName == RGBPixelView.HollowProperty.PropertyName)
            {
                UpdateControl();
            }
        }

        void UpdateControl()
        {
            Control.Hollow = Element.Hollow;
            // A fill of Color.Default is replaced with the element's DefaultColor before
            // conversion to an Android colour.
            Control.FillColor = Element.FillColor == Color.Default ? Element.DefaultColor.ToAndroid() : Element.FillColor.ToAndroid();
            Control.Invalidate();
        }
    }
}
