/*
 * The ExportRenderer attribute makes this the Android renderer for MoonView. Its only behaviour is
 * to animate the native view's alpha over 250 ms, to 1 when FadeIn changes and to 0 when FadeOut
 * changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GestureDetector = Android.Views.GestureDetector;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonView), typeof(IxdeTia.Renderers.Controls.MoonViewRenderer))]
namespace IxdeTia.Renderers.Controls
{
    public class MoonViewRenderer : ViewRenderer
    {
        MoonView moonView;

        public MoonViewRenderer(Context context) : base(context){
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e){
            base.OnElementChanged(e);

            // Teardown: the element was removed with no replacement, so nothing is cached.
            if (e.OldElement.IsNotNull() && e.NewElement.IsNull()){
                return;
            }

            if (e.NewElement.IsNotNull()){
                moonView = (MoonView)Element;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only the property name is checked, not its value. Any change notification for FadeIn
            // fades in, even from true to false, and likewise FadeOut fades out.
            if (e.PropertyName == MoonView.FadeInProperty.PropertyName){
                FadeIn();
            }
            if (e.PropertyName == MoonView.FadeOutProperty.PropertyName){
                FadeOut();
            }
        }

        /// <summary>
        /// Alpha alone changes; Visibility stays as it is, so the faded view keeps its layout
        /// space.
        /// </summary>
        public void FadeOut()
        {
            this.Animate().SetDuration(250).Alpha(0);
        }

        public void FadeIn()
        {
            this.Animate().SetDuration(250).Alpha(1);
        }
    }
}
