/*
 * Draws one line of text on a plain Android view, centred in the canvas clip area, using a
 * sans-serif paint whose size is chosen at layout time. OnLayout calls AdjustToSize, which grows
 * the paint's text size until the text, or FitToMaxText when it is set, no longer fits the view's
 * Width and Height. OnDraw works out the centred position only while shouldCenter is set, then
 * reuses the cached position on later draws.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using IxdeTia.Extensions;

namespace IxdeTia.Drawing
{
    public class DroidLabel : View 
    {
        /// <summary>
        /// Holds both the canvas clip bounds and the measured text bounds, so its contents are
        /// meaningful only right after the call that filled it.
        /// </summary>
        Rect Bounds = new Rect();
        Paint mPaint = new Paint();
        string text;
        Color textColor;
        float textXPos;
        float textYPos;
        /// <summary>
        /// Starts true so the first draw computes a position. The Text setter sets it again only
        /// when the old and new text are both non-empty and their lengths differ.
        /// </summary>
        bool shouldCenter = true;

        public string FitToMaxText { get; set; }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                if (value.IsNotEmpty() && text.IsNotEmpty() && text.Length != value.Length)
                    shouldCenter = true;

                text = value;
                Invalidate();
            }
        }

        public Color TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                mPaint.Color = value;
            }
        }

        public DroidLabel(Context context) : base (context) 
        {
            mPaint.SetTypeface(Typeface.Create(Typeface.SansSerif, TypefaceStyle.Normal));
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (Text.IsNotEmpty())
            {
                if (shouldCenter)
                {
                    canvas.GetClipBounds(Bounds);
                    var cHeight = Bounds.Height();
                    var cWidth = Bounds.Width();
                    mPaint.GetTextBounds(Text, 0, Text.Length, Bounds);
                    // Text bounds are measured relative to a baseline at the origin, so Left and
                    // Bottom are subtracted. Example: a 200 by 60 clip and text bounds of width
                    // 100, Left 2, height 30 and Bottom 5 give X = 100 - 50 - 2 = 48 and Y = 30 +
                    // 15 - 5 = 40.
                    textXPos = (cWidth / 2f) - Bounds.Width () / 2f - Bounds.Left;
                    textYPos = (cHeight / 2f) + Bounds.Height() / 2f - Bounds.Bottom;
                    shouldCenter = false;
                }
                canvas.DrawText(Text, textXPos, textYPos, mPaint);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Sizing runs only once the layout gives a positive bottom edge, because AdjustToSize
            // measures against Width and Height.
            if(bottom > 0)
            {
                AdjustToSize();
            }
        }

        /// <summary>
        /// Starts at size 30 and grows by one until the measured width or height no longer fits.
        /// The final size is the last one that fits the measured text. If size 30 already fails,
        /// that size is kept.
        /// </summary>
        void AdjustToSize()
        {
            if(Text.IsNotEmpty())
            {
                int size = 30;
                bool done = false;
                // Measuring FitToMaxText instead of Text makes the chosen size depend on that
                // string rather than on the text currently shown.
                var text = FitToMaxText.IsNotEmpty() ? FitToMaxText : Text;
                do
                {
                    mPaint.TextSize = size;
                    mPaint.GetTextBounds(text, 0, text.Length, Bounds);
                    if (mPaint.MeasureText(text) < Width && Bounds.Height() < Height)
                    {
                        size++;
                    }
                    else
                    {
                        if (size > 30)
                            mPaint.TextSize = size - 1;
                        done = true;
                    }
                }
                while (!done);
            }
         
        }
    }
}
