/*
 * The ExportRenderer attribute makes this the Android renderer for MoonSlidePanel. When
 * ShouldShowPanel changes, the native view slides in or out over 250 ms, along X or Y depending on
 * the panel's Orientation. Hide ends with an AnimationEndListener that sets the view Gone, and
 * Show first makes it Visible and then slides it back to zero offset. Show and Hide read the
 * cached slidePanel, so they need an element to be attached first.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonSlidePanel), typeof(IxdeTia.Renderers.Controls.MoonSlidePanelRenderer))]
namespace IxdeTia.Renderers.Controls
{
    public class MoonSlidePanelRenderer : ViewRenderer
    {
        /// <summary>
        /// Typed copy of Element, set in OnElementChanged; the show and hide paths dereference it.
        /// </summary>
        MoonSlidePanel slidePanel;

        public MoonSlidePanelRenderer(Context context) : base(context){
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e){
            base.OnElementChanged(e);

            if (e.OldElement.IsNotNull() && e.NewElement.IsNull()){
                Click -= MoonSlidePanelRenderer_Click;
                return;
            }

            if (e.NewElement.IsNotNull()){
                slidePanel = (MoonSlidePanel)Element;
                Click += MoonSlidePanelRenderer_Click;
            }
        }

        void MoonSlidePanelRenderer_Click(object sender, EventArgs e)
        {

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only ShouldShowPanel changes move the panel; other properties only go through the
            // base handling.
            if (e.PropertyName == MoonSlidePanel.ShouldShowPanelProperty.PropertyName){
                if (slidePanel.ShouldShowPanel){
                    Show();
                }
                else{
                    Hide();
                }
            }
        }

        public void Hide()
        {
            // Horizontal panels slide out by their full width, for example TranslationX 360 on a
            // 360 px panel, which moves it fully past its own right edge; others slide down by
            // their height.
            if (slidePanel.Orientation == MoonSlidePanel.SlidePanelOrientation.Horizontal){
                this.Animate()
                    .SetDuration(250)
                    .TranslationX(this.Width)
                    .WithEndAction(new AnimationEndListener(this));
            }
            else{
                this.Animate()
                    .SetDuration(250)
                    .TranslationY(this.Height)
                    .WithEndAction(new AnimationEndListener(this));
            }
        }

        public void Show()
        {
            // Visible is set before the animation because Hide leaves the view Gone, and a Gone
            // view is not drawn while it slides back in.
            Visibility = ViewStates.Visible;
            if (slidePanel.Orientation == MoonSlidePanel.SlidePanelOrientation.Horizontal){
                this.Animate()
                    .SetDuration(250)
                    .TranslationX(0);
            }
            else{
                this.Animate()
                    .SetDuration(250)
                    .TranslationY(0);
            }
        }
    }

    /// <summary>
    /// Runnable passed to WithEndAction. After a slide-out finishes it hides the renderer, so the
    /// panel takes no layout space while it is hidden.
    /// </summary>
    class AnimationEndListener : Java.Lang.Object, Java.Lang.IRunnable
    {
        readonly ViewRenderer renderer;

        public AnimationEndListener() { }

        public AnimationEndListener(ViewRenderer renderer){
            this.renderer = renderer;
        }

        /// <summary>
        /// If the renderer has been disposed before the animation ends, touching it throws
        /// ObjectDisposedException; that is caught, so the end action then has no effect.
        /// </summary>
        public void Run()
        {
            try{
                // It hides the renderer only while an element is still attached.
                if (renderer.Element.IsNotNull()){
                    renderer.Visibility = ViewStates.Gone;
                }
            }
            catch (ObjectDisposedException){
                // ignore
            }
        }
    }
}
