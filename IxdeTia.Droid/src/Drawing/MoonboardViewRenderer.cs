/*
 * Android renderer that shows a MoonboardView through a MoonboardDrawView. For a fresh element it
 * subscribes to four MoonboardSystem events, creates the draw view on the same system and makes it
 * the native control. Problem changes, resets and hold-setup changes re-render the problem, while
 * backdrop reloads and property changes at positive height reload the board image. Dispose
 * unsubscribes and recycles the bitmap.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Java.Lang;
using IxdeTia.Drawing;
using IxdeTia.Extensions;
using IxdeTia.Moonboard;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MoonboardView), typeof(MoonboardViewRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonboardViewRenderer : ViewRenderer<MoonboardView, MoonboardDrawView>
    {
        MoonboardView moonboardView;
        MoonboardDrawView moonboardDrawView;

        public MoonboardViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MoonboardView> e)
        {
            base.OnElementChanged(e);

            // Returns when an element is being replaced or removed, so subscriptions and the draw
            // view are created only for a first element.
            if (e.OldElement.IsNotNull() || Element.IsNull())
            {
                return;
            }

            moonboardView = e.NewElement;

            moonboardView.MoonboardSystem.ProblemChanged += MoonboardSystem_ProblemChanged;
            moonboardView.MoonboardSystem.BoardHasReset += MoonboardSystem_BoardHasReset;
            moonboardView.MoonboardSystem.DidChangeHoldsetup += MoonboardSystem_DidChangeHoldsetup;
            moonboardView.MoonboardSystem.ReloadMoonBoardBackdrop += MoonboardSystem_ReloadMoonBoardBackdrop;

            moonboardDrawView = new MoonboardDrawView(Context);
            // The draw view shares the element's MoonboardSystem, which lets Dispose later
            // unsubscribe through either object.
            moonboardDrawView.MoonboardSystem = moonboardView.MoonboardSystem;

            SetNativeControl(moonboardDrawView);
        }

        void MoonboardSystem_ReloadMoonBoardBackdrop(object sender, EventArgs e)
        {
            LoadMoonboardImage();
        }

        void MoonboardSystem_DidChangeHoldsetup(object sender, EventArgs e)
        {
            // The draw view is flagged before rendering so a hold-setup change is drawn as a reset
            // board.
            moonboardDrawView.BoardHasReset = true;
            moonboardDrawView?.RenderProblem();
        }

        void MoonboardSystem_BoardHasReset(object sender, EventArgs e)
        {
            moonboardDrawView?.RenderProblem();
        }

        void MoonboardSystem_ProblemChanged(object sender, System.EventArgs e)
        {
            moonboardDrawView?.RenderProblem();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Every property change, once the element has a positive height, decodes and sets the
            // backdrop again.
            if (((MoonboardView)sender).Height > 0)
            {
                LoadMoonboardImage();
            }
        }

        void LoadMoonboardImage()
        {
            Bitmap _imageBitmap;

            // Model mode shows the bundled photo, which the hold images are drawn on; any other
            // mode loads the JPEG for the current hold setup from local storage.
            if (moonboardDrawView.MoonboardSystem.Mode == MoonboardSystem.SystemMode.Model)
            {
                _imageBitmap = BitmapFactory.DecodeResource(Context.Resources, Resource.Drawable.moon2016);
                moonboardDrawView.SetImageBitmap(_imageBitmap);
            }
            else
            {
                // The image is named after the current hold setup; an id of 42 gives
                // LocalStorageFolder/MoonBoard/42.jpg.
                var filename = App.MyMoonboard.UniqueHoldsetupImageId + ".jpg";

                _imageBitmap = BitmapFactory.DecodeFile(System.IO.Path.Combine(App.LocalStorageFolder, "MoonBoard", filename));

                moonboardDrawView.SetImageBitmap(_imageBitmap);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (moonboardDrawView.IsNotNull())
            {
                moonboardDrawView.MoonboardSystem.ProblemChanged -= MoonboardSystem_ProblemChanged;
                moonboardDrawView.MoonboardSystem.BoardHasReset -= MoonboardSystem_BoardHasReset;
                moonboardDrawView.MoonboardSystem.ReloadMoonBoardBackdrop -= MoonboardSystem_ReloadMoonBoardBackdrop;
            }

            if (moonboardView.IsNotNull())
            {
                moonboardView.MoonboardSystem.DidChangeHoldsetup -= MoonboardSystem_DidChangeHoldsetup;
            }

            var d = moonboardDrawView?.Drawable as BitmapDrawable;

            // IsRecycled is checked so a bitmap is never recycled twice; Recycle frees its native
            // pixel memory at once.
            if (d.IsNotNull() && d.Bitmap.IsNotNull() && !d.Bitmap.IsRecycled)
            {
                d.Bitmap.Recycle();
                d.Bitmap?.Dispose();
                d?.Dispose();
            }

            // Clearing the image afterwards leaves the view with no reference to the recycled
            // bitmap.
            moonboardDrawView?.SetImageBitmap(null);
            base.Dispose(disposing);
        }
    }
}
