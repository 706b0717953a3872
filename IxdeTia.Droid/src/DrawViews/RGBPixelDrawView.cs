/*
 * Draws one antialiased circle in FillColor, filled or, when Hollow is set, as a ring with a
 * density-scaled stroke. Both the centre and the radius come from the view's Height alone.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace IxdeTia.DrawViews
{
    public class RGBPixelDrawView : View
    {
        public Color FillColor { get; set; }
        public Boolean Hollow { get; set; }

        public RGBPixelDrawView(IntPtr ptr, Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {

        }

        public RGBPixelDrawView(Context context) : base(context)
        {
            // Only this constructor makes the background transparent, so nothing but the circle is
            // painted.
            SetBackgroundColor(Color.Transparent);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            using (var paint = new Paint())
            {
                paint.AntiAlias = true;
                paint.Color = this.FillColor;

                if (Hollow)
                {
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.StrokeWidth = MainActivity.GetAdjustedValueFromDensityDpi(6);
                }

                using (var path = new Path())
                {
                    // Half of Height, rounded down, is both the centre and the radius: Height 41
                    // gives x = 20. Hollow rings shrink the radius by the stroke width so the
                    // stroke, which Android centres on the path, stays inside the view.
                    var x = Height / 2;
                    path.MoveTo(x, x);
                    if (Hollow)
                        path.AddCircle(x, x, x - paint.StrokeWidth, Android.Graphics.Path.Direction.Cw);
                    else
                        path.AddCircle(x, x, x, Android.Graphics.Path.Direction.Cw);

                    canvas.DrawPath(path, paint);
                }
            }
        }
    }
}
