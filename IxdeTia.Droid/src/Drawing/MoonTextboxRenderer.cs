/*
 * Android renderer for MoonTextbox that styles the native entry when an element is attached.
 * ApplyStyles adds an optional clear icon at the right edge with a touch handler and sets
 * select-all-on-focus. It also installs a rounded_edittext background whose shape is filled with
 * the element's colour, or light orange, and stroked in UnderscoreColor. Control_Touch clears the
 * text and invokes the element's clear command when a touch ends over the icon. Read-only boxes
 * get the Null input type, and Dispose removes the touch handler.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Content;
using IxdeTia.UI;
using Android.Support.V4.Content;
using Android;
using IxdeTia.Extensions;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonTextbox), typeof(IxdeTia.Drawing.MoonTextboxRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonTextboxRenderer : EntryRenderer
    {
        MoonTextbox moonTextBox;
        int clearButtonWidth;

        public MoonTextboxRenderer(Context context)
            : base (context)
        { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement.IsNotNull() && Control.IsNotNull())
            {
                moonTextBox = e.NewElement as MoonTextbox;
                ApplyStyles();
                // Read-only is applied after styling by setting the Null input type, which leaves
                // the control with no text input type.
                if(moonTextBox.IsReadOnly)
                {
                    Control.InputType = Android.Text.InputTypes.Null;
                }
            }
        }

        void ApplyStyles()
        {
            if(moonTextBox.HasClearButton)
            {
                var image = ContextCompat.GetDrawable(Context, Resource.Drawable.cancel);
                // Kept for Control_Touch, which uses it as the width of the hit area at the right
                // edge.
                clearButtonWidth = image.IntrinsicWidth;
                // Bounds must be set before SetCompoundDrawables, which draws the icon at this
                // intrinsic size in the end position.
                image.SetBounds(0, 0, image.IntrinsicWidth, image.IntrinsicHeight);
                Control.SetCompoundDrawables(null, null, image, null);
                Control.Touch += Control_Touch;
            }

            Control.SetSelectAllOnFocus(moonTextBox.SelectAllOnFocus);

            var layerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.rounded_edittext).Mutate() as LayerDrawable;
            var gradientDrawable = layerDrawable.FindDrawableByLayerId(Resource.Id.background_shape) as GradientDrawable;
            if(Element.IsNotNull() && !Element.BackgroundColor.IsDefault)
            {
                gradientDrawable.SetColor((int)Element.BackgroundColor.ToAndroid());
            }
            else
            {
                gradientDrawable.SetColor((int)AppSettings.MoonLightOrangeColor.ToAndroid());
            }

            // A 1 pixel stroke in UnderscoreColor outlines the shape.
            gradientDrawable.SetStroke(1, moonTextBox.UnderscoreColor.ToAndroid());
            Control.SetBackground(layerDrawable);

            if(XForms.IsKitkatOrLower)
            {
                Control.Gravity = GravityFlags.CenterVertical;
                Control.SetPadding(10, 0, 10, 10);
            }
        }


        void Control_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            // The icon sits just inside the right padding. A touch counts when X is past Width -
            // PaddingRight - clearButtonWidth and the finger is lifted. Example: a width of 400,
            // right padding of 16 and icon width of 48 give a hit area for X above 336.
            if (e.Event.GetX() > Control.Width - Control.PaddingRight - clearButtonWidth &&
                e.Event.Action == MotionEventActions.Up)
            {
                Control.Text = string.Empty;
                moonTextBox?.InvokeClearCommand();
                // Setting Handled to true consumes the touch; setting it to false in the other
                // branch lets the entry process the touch normally.
                e.Handled = true;
            }
            else
                e.Handled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (Control.IsNotNull())
            {
                Control.Touch -= Control_Touch;
            }
            base.Dispose(disposing);
        }
    }
}
