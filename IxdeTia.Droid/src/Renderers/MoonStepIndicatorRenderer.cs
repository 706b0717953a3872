/*
 * Hosts a StepIndicatorView as the native control of a MoonStepIndicator. The view is built once
 * on the first attach, given the element and its background colour, and reads the element's
 * properties each time it draws.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using IxdeTia.UI;
using Xamarin.Forms.Platform.Android;
using APPEXTENSIONS = IxdeTia.Extensions;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonStepIndicator), typeof(IxdeTia.Renderers.MoonStepIndicatorRenderer))]
namespace IxdeTia.Renderers
{
    public class MoonStepIndicatorRenderer : ViewRenderer<MoonStepIndicator, StepIndicatorView>
    {
        private StepIndicatorView stepIndicatorView;

        public MoonStepIndicatorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<MoonStepIndicator> e)
        {
            base.OnElementChanged(e);
            // Any element change that has an old element returns here, so the native view keeps
            // the element it was first built with.
            if (APPEXTENSIONS.ObjectExtensions.IsNotNull(e.OldElement))
                return;

            // The view keeps a reference to the element instead of copied values, so each Draw
            // uses the element's current steps and colours.
            stepIndicatorView = new StepIndicatorView(base.Context, e.NewElement);
            stepIndicatorView.SetBackgroundColor(e.NewElement.BackgroundColor.ToAndroid());

            SetNativeControl(stepIndicatorView);
        }

        void MoonColorPicker_Invalidate(object sender, EventArgs e)
        {
            stepIndicatorView?.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
