/*
 * Draws a MoonShape as a single horizontal line across the full view width on a transparent
 * background. OnElementChanged caches the shape and builds a Paint from its Size (used as the
 * stroke width) and Color. OnDraw uses that paint, and Dispose releases it.
 */
using Android.Content;
using Android.Graphics;
using IxdeTia.UI;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using APPEXTENSIONS = IxdeTia.Extensions;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonShape), typeof(IxdeTia.Renderers.MoonShapeRenderer))]
namespace IxdeTia.Renderers
{
    public class MoonShapeRenderer : ViewRenderer
    {
        /// <summary>
        /// Rebuilt on each element attach, so changes to Size or Color after attaching don't reach
        /// the drawing.
        /// </summary>
        private Paint linePaint;
        MoonShape moonShape;
        public MoonShapeRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            if (APPEXTENSIONS.ObjectExtensions.IsNotNull(e.OldElement) && APPEXTENSIONS.ObjectExtensions.IsNull(e.NewElement))
                return;
            SetBackgroundColor(Android.Graphics.Color.Transparent);
            moonShape = Element as MoonShape;
            linePaint = new Paint
            {
                StrokeWidth = (float)moonShape.Size,
                Color = moonShape.Color.ToAndroid()
            };

        }

        protected override void OnDraw(Canvas canvas)
        {
            // The y coordinate equals the stroke width and the stroke is centred on it: with Size
            // 4, the line covers roughly y 2 to 6 from the top.
            canvas.DrawLine(0, (float)moonShape.Size, this.Width, (float)moonShape.Size, linePaint);
        }

        protected override void Dispose(bool disposing)
        {
            linePaint?.Dispose();
            base.Dispose(disposing);
        }
    }
}
