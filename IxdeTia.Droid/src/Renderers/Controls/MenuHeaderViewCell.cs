/*
 * A menu header row that draws a one-pixel line in the orange app colour along its bottom after
 * its normal content. Both constructors create the Paint, and Dispose releases it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace IxdeTia.Renderers.Controls
{
    public class MenuHeaderViewCell : LinearLayout
    {
        Paint linePaint;
        public string Text { get; set; }

        public MenuHeaderViewCell(Context context, IAttributeSet attrs) : base(context, attrs){
            Initialize();
        }
        public MenuHeaderViewCell(Context context) : base(context) {
            Initialize();
        }

        void Initialize()
        {
            linePaint = new Paint {
                StrokeWidth = 1,
                Color = AppSettings.MoonOrangeColor.ToAndroid()
            };

            // Layouts skip drawing by default; clearing that flag makes sure the Draw override
            // runs.
            SetWillNotDraw(false);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            // Line runs 2 px above the bottom edge; for a 300 by 40 view it goes from (5, 38) to
            // (290, 38).
            canvas.DrawLine(5, Height - 2, Width - 10, Height - 2, linePaint);
        }

        protected override void Dispose(bool disposing)
        {
            // Null-conditional because Dispose can run without Initialize having created the
            // Paint.
            linePaint?.Dispose();
            base.Dispose(disposing);
        }
    }
}
