/*
 * Registers an Android renderer for every NavigationPage that uses the system fade-in and fade-out
 * animations for page changes. It also skips window-attach handling while the renderer has no
 * element.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(IxdeTia.Renderers.MoonNavigationPageRenderer))]
namespace IxdeTia.Renderers
{
    public class MoonNavigationPageRenderer : NavigationPageRenderer
    {
        public MoonNavigationPageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Push and pop use the same pair of animations, so both directions cross-fade, and the
        /// base transition is never applied.
        /// </summary>
        protected override void SetupPageTransition(Android.Support.V4.App.FragmentTransaction transaction, bool isPush)
        {
            if (isPush)
            {
                transaction.SetCustomAnimations(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            }
            else
            {
                transaction.SetCustomAnimations(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
            }
        }

        protected override void OnAttachedToWindow()
        {
            // Without an element, base.OnAttachedToWindow is not called at all, so the base attach
            // logic only runs once an element is set.
            if (IxdeTia.Extensions.ObjectExtensions.IsNull(Element))
                return;
            base.OnAttachedToWindow();
        }
    }
}
