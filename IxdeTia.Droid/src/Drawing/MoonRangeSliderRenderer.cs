/*
 * Android renderer that backs MoonRangeSlider with a native RangeSlider and keeps their left and
 * right values in step in both directions. For a new element it builds the slider from the
 * element's Values and NotchHeight, subscribes to its events and then copies the starting values.
 * During a drag, ValueChanging copies the values to the element. ValueChanged does the same, calls
 * OnRangeChanged and clears IsBeingDragged. Element property changes reach the native slider only
 * while it is not being dragged, so values the renderer has just written back are not fed into the
 * slider mid-gesture.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content;
using IxdeTia.Widgets;
using IxdeTia.UI;
using IxdeTia.Extensions;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonRangeSlider), typeof(IxdeTia.Drawing.MoonRangeSliderRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonRangeSliderRenderer : ViewRenderer
    {
        RangeSlider uiRangeSlider;
        public MoonRangeSliderRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // An element that is not a MoonRangeSlider, including a null NewElement on detach,
            // leaves the existing native slider untouched.
            var moonRangeSlider = e.NewElement as MoonRangeSlider;

            if (moonRangeSlider.IsNotNull())
            {
                uiRangeSlider = new RangeSlider(Context)
                {
                    Values = moonRangeSlider.Values,
                    NotchHeight = moonRangeSlider.NotchHeight.ToInt32()
                };

                uiRangeSlider.SetBackgroundColor(moonRangeSlider.BackgroundColor.ToAndroid());
                uiRangeSlider.ValueChanged += UiRangeSlider_ValueChanged;
                uiRangeSlider.ValueChanging += UiRangeSlider_ValueChanging;
                SetNativeControl(uiRangeSlider);

                uiRangeSlider.LeftValue = moonRangeSlider.LeftValue;
                uiRangeSlider.RightValue = moonRangeSlider.RightValue;
            }
        }

        void UiRangeSlider_ValueChanging(object sender, EventArgs e)
        {
            var rangeSlider = (RangeSlider)sender;
            var moonRangeSlider = (MoonRangeSlider)Element;
            moonRangeSlider.LeftValue = rangeSlider.LeftValue.Tofloat();
            moonRangeSlider.RightValue = rangeSlider.RightValue.Tofloat();
        }

        void UiRangeSlider_ValueChanged(object sender, EventArgs e)
        {
            var rangeSlider = (RangeSlider)sender;
            var moonRangeSlider = (MoonRangeSlider)Element;
            moonRangeSlider.LeftValue = rangeSlider.LeftValue.Tofloat();
            moonRangeSlider.RightValue = rangeSlider.RightValue.Tofloat();
            moonRangeSlider.OnRangeChanged();

            // Clearing the flag lets OnElementPropertyChanged resume pushing element values into
            // the slider.
            uiRangeSlider.IsBeingDragged = false;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var moonRangeSlider = (MoonRangeSlider)Element;

            if(!uiRangeSlider.IsBeingDragged)
            { 
                if(e.PropertyName == MoonRangeSlider.LeftValueProperty.PropertyName)
                {
                    uiRangeSlider.LeftValue = moonRangeSlider.LeftValue;
                }

                if (e.PropertyName == MoonRangeSlider.RightValueProperty.PropertyName)
                {
                    uiRangeSlider.RightValue = moonRangeSlider.RightValue;
                }

                // Only a change in count replaces the native Values; a new list of the same length
                // is not copied. Replacing the list flags RequiresRelayout and requests layout, so
                // the slider is measured and laid out again for the new values.
                if (moonRangeSlider.Values.Count != uiRangeSlider.Values.Count)
                {
                    uiRangeSlider.Values = moonRangeSlider.Values;
                    uiRangeSlider.RequiresRelayout = true;
                    uiRangeSlider.RequestLayout();
                }
           }
        }

        protected override void Dispose(bool disposing)
        {
            if (uiRangeSlider.IsNotNull())
            {
                // Detaching both handlers stops the slider from calling back into a renderer that
                // is being disposed.
                uiRangeSlider.ValueChanged -= UiRangeSlider_ValueChanged;
                uiRangeSlider.ValueChanging -= UiRangeSlider_ValueChanging;
            }
            base.Dispose(disposing);
        }
    }
}
