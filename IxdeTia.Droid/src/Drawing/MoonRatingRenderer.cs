/*
 * Android renderer for MoonRatingView. Its native control, RatingView, draws MaxRating five-point
 * stars in a row and turns taps into a rating. The renderer creates the view for the first element
 * only and invalidates it whenever Rating changes. RatingView keeps a reference to the element: it
 * reads StarSize, MaxRating and Rating on every draw and writes Rating on touch. Drawing and hit
 * testing both place stars at a stride of size plus 5 pixels, so the two must change together.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonRatingView), typeof(IxdeTia.Drawing.MoonRatingViewRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonRatingViewRenderer : ViewRenderer<MoonRatingView, RatingView>
    {
        private RatingView ratingView;

        public MoonRatingViewRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<MoonRatingView> e)
        {
            base.OnElementChanged(e);

            // When an old element exists the view is not rebuilt, and the existing RatingView
            // stays bound to the element it was created with.
            if(e.OldElement.IsNotNull())
            {
                return;
            }

            ratingView = new RatingView(Context, e.NewElement);
            SetNativeControl(ratingView);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == MoonRatingView.RatingProperty.PropertyName)
            {
                ratingView?.Invalidate();
            }
        }
    }

    public class RatingView : View
    {
        private readonly MoonRatingView moonRatingView;

        public RatingView(Context context, MoonRatingView moonRatingView) : base(context)
        {
            this.moonRatingView = moonRatingView;
        }

        public override void Draw(Canvas canvas)
        {
            using (var path = new Path())
            {
                var starSize = MainActivity.GetAdjustedValueFromDensityDpi(moonRatingView.StarSize);
                // p is the star radius in whole pixels, from integer division, and the first
                // star's centre is at (p, p). Example: a starSize of 48 gives p = 24.
                var p = starSize / 2;
                int cx = p, cy = p;

                using (var paint = new Paint())
                {
                    paint.SetStyle(Paint.Style.Fill);
                    paint.AntiAlias = true;
                    for (var j = 0; j < moonRatingView.MaxRating; j++)
                    {
                        // Each star starts at its top point, p above the centre.
                        path.MoveTo(cx, p * -1 + cy);

                        for (var i = 1; i < 5; i++)
                        {
                            // Stepping i by 144 degrees (4π/5) joins every second point of a
                            // pentagon, which gives a five-point star, and Close returns to the
                            // top point. Example with p = 24 and centre (24, 24): i = 1 gives x =
                            // 24 + 24·sin 144° ≈ 38.1 and y = 24 - 24·cos 144° ≈ 43.4.
                            var xSegment = p * Math.Sin(i * (2.0 * Math.PI * 2 / 5)); 
                            var ySegment = p * Math.Cos(i * (2.0 * Math.PI * 2 / 5)); 
                            path.LineTo((xSegment + cx).Tofloat(), (ySegment * -1 + cy).Tofloat());
                        }

                        // The centre moves on before painting, but the path already holds this
                        // star's points, so the shift only affects the next star.
                        cx += starSize + 5;

                        // j is zero-based, so with a Rating of 3, stars 0, 1 and 2 are orange and
                        // the rest are grey.
                        if (j + 1 <= moonRatingView.Rating)
                        {
                            paint.Color = AppSettings.MoonOrangeColor.ToAndroid();
                        }
                        else
                        {
                            paint.Color = AppSettings.MoonLightGreyColor.ToAndroid();
                        }

                        path.Close();
                        canvas.DrawPath(path, paint);
                        // Reset clears the path so the next star is not added to this one.
                        path.Reset();
                    }
                }
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                var rating = GetRatingFromPoint(new Xamarin.Forms.Point(e.GetX(), e.GetY()), MainActivity.GetAdjustedValueFromDensityDpi(moonRatingView.StarSize));
                // A tap past the last star gives a value above MaxRating and is ignored.
                if (rating <= moonRatingView.MaxRating)
                {
                    // Tapping the star equal to the current rating lowers the rating by one
                    // instead, so repeated taps on the first star toggle between 1 and 0. With a
                    // Rating of 3, tapping star 5 sets 5 and tapping star 3 sets 2.
                    if(rating != moonRatingView.Rating)
                    {
                        moonRatingView.Rating = rating;
                    }
                    else if (moonRatingView.Rating > 0)
                    {
                        moonRatingView.Rating--;
                    }
                    Invalidate();
                    moonRatingView.RaiseSelected();
                }

            }
            return base.OnTouchEvent(e);
        }

        private static int GetRatingFromPoint(Xamarin.Forms.Point point, int size)
        {
            // Each star spans size pixels followed by a 5 pixel gap, so the 1-based star index is
            // floor(X / (size + 5)) + 1. Example: X 130 and size 48 give 2.45, which becomes 3.
            return (int)Math.Floor(point.X / (size + 5)) + 1;
        }
    }
}
