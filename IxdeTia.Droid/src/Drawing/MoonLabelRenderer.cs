/*
 * Renders a MoonLabel as the stock Forms label, with a clear icon at its right edge and an orange
 * underline. OnElementChanged installs the icon and records its width, and the touch handler uses
 * that width to tell whether a press landed on the icon. Such a press empties the text and invokes
 * the element's clear command.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using static IxdeTia.Extensions.ObjectExtensions;
using XLabel = Xamarin.Forms.Label;
using IxdeTia.UI;
using Android.Content.Res;
using Xamarin.Forms;
using Color = Android.Graphics.Color;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonLabel), typeof(IxdeTia.Drawing.MoonLabelRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonLabelRenderer : LabelRenderer
    {
        MoonLabel moonLabel;
        /// <summary>
        /// Intrinsic pixel width of the clear drawable; it sets the size of the tap zone at the
        /// right edge.
        /// </summary>
        int clearButtonWidth;

        public MoonLabelRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<XLabel> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement.IsNotNull() && e.NewElement.IsNull())
            {
                return;
            }


            moonLabel = e.NewElement as MoonLabel;
            Control.Gravity = GravityFlags.CenterVertical;
            Control.SetPadding(10,0, 10,0);

            var clearButton = ContextCompat.GetDrawable(Context, Resource.Drawable.MoonSearchClearSmall);

            clearButtonWidth = clearButton.IntrinsicWidth;

            // SetCompoundDrawables draws with the bounds the drawable already has, so they are set
            // first.
            clearButton.SetBounds(0, 0, clearButton.IntrinsicWidth, clearButton.IntrinsicHeight);

            Control.SetCompoundDrawables(null, null, clearButton, null);

            Control.Touch += Control_Touch;
        }

        void Control_Touch(object sender, TouchEventArgs e)
        {
            // The hit zone is everything right of Width minus right padding minus icon width. For
            // example, width 400, padding 10 and icon 48 give X above 342. Only the initial Down
            // press counts.
            if (e.Event.GetX() > Control.Width - Control.PaddingRight - clearButtonWidth && e.Event.Action == MotionEventActions.Down)
            {
                Control.Text = string.Empty;
                moonLabel?.InvokeClearCommand();

                // True consumes the press; false lets the label handle the touch normally.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }

        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            using (var fillPaint = new Paint())
            {
                fillPaint.AntiAlias = true;
                fillPaint.Color = AppSettings.MoonOrangeColor.ToAndroid();
                fillPaint.SetStyle(Paint.Style.Stroke);
                fillPaint.StrokeWidth = MainActivity.GetAdjustedValueFromDensityDpi(1.5f);

                // The line is drawn after base.Draw so it sits on top of the text, at Height minus
                // 1.5 across the full width.
                canvas.DrawLine(0,  (Height - 1.5f).Tofloat(), Width.Tofloat(), (Height - 1.5f).Tofloat(), fillPaint);
            }
        }
    }
}
