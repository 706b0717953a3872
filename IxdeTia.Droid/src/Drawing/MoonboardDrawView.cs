/*
 * Image view that shows the board picture and paints a problem's holds over it, mapping board
 * coordinates to view pixels through the image matrix. OnLayout measures the scaled image, hands
 * its size to MoonboardSystem and clears the cached offset. OnDraw then paints hold bitmaps in
 * Model mode, or coloured LED circles for lit holds otherwise. Touches go through a
 * GestureDetector: taps reach OnDown, which edits holds in Add mode or reports them in Model mode,
 * and flings in View mode become swipe or problem-change requests. Events raised by
 * MoonboardSystem make the view share a screenshot or link, or save the board image to storage.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using static IxdeTia.Moonboard.MoonboardSystem;
using static IxdeTia.Extensions.ObjectExtensions;
using static IxdeTia.Extensions.IEnumerableExtensions;
using static IxdeTia.Extensions.StringExtensions;
using Android.Support.V4.Content;
using Android.OS;
using IxdeTia.Moonboard;
using IxdeTia.UI;
using Xamarin.Forms;
using IxdeTia.Shared;
using Java.Util;
using Android.Util;
using Android.Net;
using Android.App;
using Java.IO;
using Environment = System.Environment;
using Path = Android.Graphics.Path;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using File = Java.IO.File;

namespace IxdeTia.Drawing
{
    /// <summary>
    /// The view is its own gesture listener, so the detector built in Initialize calls back into
    /// OnDown and OnFling. The other four callbacks do nothing.
    /// </summary>
    public class MoonboardDrawView : ImageView, GestureDetector.IOnGestureListener
    {
        private MoonboardSystem moonboardSystem;
        private GestureDetector gestureDetector;

        /// <summary>
        /// These index both the returned scale array and the 3x3 image matrix values. Matrix index
        /// 0 is the X scale, while the Y scale sits at matrix index 4, so HeightScale is only used
        /// on the returned array.
        /// </summary>
        private const int WidthScale = 0;
        private const int HeightScale = 1;

        /// <summary>
        /// Pixel size of the image as drawn, refreshed by every GetBitmapScale call;
        /// GenerateMoonBoardImage crops to this size.
        /// </summary>
        private double moonBoardImageWidth;
        private double moonBoardImageHeight;

        /// <summary>
        /// Reads the X and Y scale from ImageMatrix and, as a side effect, stores the drawable's
        /// scaled size. For example, a 1000x1500 image at scale 0.5 stores 500x750. It needs a
        /// drawable to be set.
        /// </summary>
        private float[] GetBitmapScale()
        {
            var scale = new float[2];

            float[] f = new float[9];
            ImageMatrix.GetValues(f);

            scale[WidthScale] = f[WidthScale];
            scale[HeightScale] = f[4];

            var drawable = Drawable;

            int originalWidth = drawable.IntrinsicWidth;
            int originalHeight = drawable.IntrinsicHeight;

            moonBoardImageWidth = Math.Round(originalWidth * scale[WidthScale]);
            moonBoardImageHeight = Math.Round(originalHeight * scale[HeightScale]);

            return scale;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            // There is nothing to measure until an image is set.
            if (Drawable.IsNotNull())
            {
                // The matrix can change with layout, so the cached translation is dropped and
                // rebuilt on next use through BitmapOffset.
                bitmapOffset = null;

                var scale = GetBitmapScale();

                var originalWidth = Drawable.IntrinsicWidth;
                var originalHeight = Drawable.IntrinsicHeight;

                var width = Math.Round(originalWidth * scale[WidthScale]).ToInt32();
                var height = Math.Round(originalHeight * scale[HeightScale]).ToInt32();

                // When MoonboardSystem reports RequiresLayout, the size goes through
                // SetBoardDimensions; otherwise it goes through LayoutHasChanged.
                if (MoonboardSystem.RequiresLayout)
                {
                    MoonboardSystem.SetBoardDimensions(width, height);
                }
                else
                {
                    MoonboardSystem.LayoutHasChanged(width, height);
                }
            }
        }

        public MoonboardSystem MoonboardSystem
        {
            get => moonboardSystem;
            // Assigning a non-null system subscribes this view to its sharing and image-generation
            // events; Dispose removes the handlers.
            set
            {
                moonboardSystem = value;

                if (value.IsNotNull())
                {
                    moonboardSystem.CanShareProblem += MoonboardSystem_CanShareProblem;
                    moonboardSystem.WillGenerateMoonBoardImage += MoonboardSystem_WillGenerateMoonBoardImage;
                }
            }
        }

        void MoonboardSystem_WillGenerateMoonBoardImage(object sender, EventArgs e)
        {
            GenerateMoonBoardImage();
        }

        /// <summary>
        /// The string is only tested for emptiness. Empty shares a screenshot via SaveImage.
        /// Anything else sends the new problem's ShareUrl as plain text through the system chooser,
        /// titled with the problem name.
        /// </summary>
        private void MoonboardSystem_CanShareProblem(object sender, string e)
        {
            if (e.IsEmpty())
            {
                SaveImage();
            }
            else
            {
                using var shareIntent = new Intent(Intent.ActionSend);
                shareIntent.SetType("text/plain");
                shareIntent.PutExtra(Intent.ExtraText, MoonboardSystem.NewProblem.ShareUrl);
                Context.StartActivity(Intent.CreateChooser(shareIntent, "Share " + MoonboardSystem.NewProblem.Name));
            }
        }

        public MoonboardDrawView(Context context) : base(context)
        {
            Initialize();
        }

        void Initialize()
        {
            SetBackgroundColor(Color.White);

            gestureDetector = new GestureDetector(Context, this);

            Touch += MoonboardDrawView_Touch;
        }

        /// <summary>
        /// Every touch is fed to the detector, which in turn calls OnDown and OnFling.
        /// </summary>
        void MoonboardDrawView_Touch(object sender, TouchEventArgs e)
        {
            gestureDetector.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// Invalidate only schedules OnDraw, which reads the current state from MoonboardSystem at
        /// draw time.
        /// </summary>
        public void RenderProblem()
        {
            Invalidate();
        }

        public bool BoardHasReset { get; set; } = false;

        /// <summary>
        /// Finds a drawable resource id by field name through reflection on Resource.Drawable, for
        /// example "h" plus a hold number, or "foot". An unknown name makes GetField return null,
        /// so the call throws NullReferenceException.
        /// </summary>
        Bitmap GetBitMapFromResource(String name)
        {
            int resID = (int)typeof(Resource.Drawable).GetField(name).GetValue(null);

            BitmapFactory.Options options = new BitmapFactory.Options();

            return BitmapFactory.DecodeResource(Context.Resources, resID, options);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);


            // Model mode draws hold images, and every other mode draws coloured circles for
            // the switched-on LEDs only.
            if (MoonboardSystem.Locations.IsNotNull() && MoonboardSystem.Locations.Count > 0)
            {
                // Half of LedSize, truncated; for example, LedSize 50 gives 25. It serves as the
                // rectangle size, and as the circle radius for LEDs.
                int ledSize = (int)(MoonboardSystem.LedSize / 2f);

                if (MoonboardSystem.Mode == SystemMode.Model)
                {
                    // Hold bitmaps are scaled by the same factors as the board image so they keep
                    // their size relative to it.
                    var imageScale = GetBitmapScale();

                    using (var ledRect = new Rect())
                    using (var matrix = new Matrix())
                    {
                        // Each hold bitmap is scaled, rotated by the hold's Rotation, then drawn
                        // centred on the hold's normalized point by subtracting half its width and
                        // height.
                        MoonboardSystem.Locations.ForEach(l =>
                        {
                            ledRect.Left = NormalizeXPosition(l.X);
                            ledRect.Top = NormalizeYPosition(l.Y);
                            ledRect.Right = ledRect.Left + ledSize;
                            ledRect.Bottom = ledRect.Top + ledSize;

                            var bitmap = GetBitMapFromResource("h" + l.Number);
                            matrix.PostScale(imageScale[0], imageScale[1]);
                            matrix.PostRotate(l.Rotation);

                            var scaledBm = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

                            canvas.DrawBitmap(scaledBm, ledRect.Left - scaledBm.Width / 2, ledRect.Top - scaledBm.Height / 2, null);

                            // A new pair of bitmaps is decoded and created for every hold, so both
                            // are recycled straight after drawing to free native memory.
                            bitmap.Recycle();
                            scaledBm.Recycle();

                            // All holds share one matrix, so it is reset each time; without the
                            // reset, scales and rotations would pile up from hold to hold.
                            matrix.Reset();
                        });
                    }

                    // Footholds use a single bitmap that is scaled once and drawn at every
                    // screw-on foothold position.
                    if (App.MyMoonboard.UseFootHolds)
                    {
                        Bitmap foot = GetBitMapFromResource("foot");

                        using (var scaleMatrix = new Matrix())
                        {
                            scaleMatrix.PostScale(imageScale[0], imageScale[1]);
                            var scaledBm = Bitmap.CreateBitmap(foot, 0, 0, foot.Width, foot.Height, scaleMatrix, true);

                            using (var ledRect = new Rect())
                            {
                                MoonboardSystem.ScrewOnFootHolds.ForEach(f =>
                                {
                                    // The foot image is shifted right by half of ledSize plus its
                                    // width, and up by half of ledSize plus its height, before
                                    // centring. For example, ledSize 25 and width 40 add 32 under
                                    // integer division; centring then subtracts 20, a net shift of
                                    // 12.
                                    ledRect.Left = NormalizeXPosition(f.X) + ((ledSize + scaledBm.Width)) / 2;
                                    ledRect.Top = NormalizeYPosition(f.Y) - ((ledSize + scaledBm.Height)) / 2;
                                    ledRect.Right = ledRect.Left + ledSize;
                                    ledRect.Bottom = ledRect.Top + ledSize;

                                    canvas.DrawBitmap(scaledBm, ledRect.Left - scaledBm.Width / 2, ledRect.Top - scaledBm.Height / 2, null);
                                });
                            }

                            foot.Recycle();
                            scaledBm.Recycle();
                        }
                    }

                    // Raised after all hold bitmaps are drawn, and only on the Model path.
                    MoonboardSystem.RaiseHoldsHaveRendered();
                }
                else
                {
                    // This is a deferred query, enumerated once by Count and again by ForEach.
                    var switchedOnLeds = MoonboardSystem.Locations.Where(it => it.Led.SwitchedOn);

                    if (switchedOnLeds.Count() > 0)
                    {
                        using (var ledPaint = new Paint())
                        {
                            ledPaint.AntiAlias = true;
                            using (var textPaint = new Paint())
                            {
                                textPaint.Color = Color.White;
                                textPaint.SetTypeface(Typeface.DefaultBold);
                                textPaint.TextAlign = Paint.Align.Center;
                                textPaint.TextSize = MainActivity.GetAdjustedValueFromDensityDpi(14f);
                                textPaint.AntiAlias = true;

                                // Grey outlined circles mark the screw-on footholds only when the
                                // board uses footholds and the new problem's Method passes
                                // IfContains with "screw".
                                if (App.MyMoonboard.UseFootHolds && MoonboardSystem.NewProblem.IsNotNull() && MoonboardSystem.NewProblem.Method.IfContains("screw"))
                                {
                                    ledPaint.StrokeWidth = MainActivity.GetAdjustedValueFromDensityDpi(3);
                                    ledPaint.SetStyle(Paint.Style.Stroke);
                                    ledPaint.Color = AppSettings.MoonGreyColor.ToAndroid();

                                    // Half the spacing between holds moves each foothold marker
                                    // right (added to X) and up (subtracted from Y) from its grid
                                    // point.
                                    float offset = (MoonboardSystem.SpaceBetweenHolds / 2f);

                                    using (var footRect = new RectF())
                                    {
                                        MoonboardSystem.ScrewOnFootHolds.ForEach(f =>
                                        {
                                            footRect.Left = NormalizeXPosition(f.X) + offset;
                                            footRect.Top = NormalizeYPosition(f.Y) - offset;
                                            footRect.Right = footRect.Left + ledSize;
                                            footRect.Bottom = footRect.Top + ledSize;

                                            using (var cp = new Path())
                                            {
                                                cp.MoveTo(footRect.Left, footRect.Top);
                                                // The radius is divided as an integer before the
                                                // cast, so ledSize 25 gives a radius of 12.
                                                cp.AddCircle(footRect.Left, footRect.Top, (float)(ledSize / 2), Path.Direction.Cw);
                                                canvas.DrawPath(cp, ledPaint);
                                            }
                                        });
                                    }
                                }

                                // Hollow LEDs are thick rings with no label; solid LEDs are filled
                                // discs with the hold's name drawn on them.
                                if (App.MyMoonboard.LedIsHollow)
                                {
                                    ledPaint.SetStyle(Paint.Style.Stroke);
                                    ledPaint.StrokeWidth = MainActivity.GetAdjustedValueFromDensityDpi(6);
                                }
                                else
                                {
                                    ledPaint.SetStyle(Paint.Style.Fill);
                                }

                                switchedOnLeds.ForEach(l =>
                                {
                                    ledPaint.Color = l.Led.Color.ToAndroid();

                                    using (var ledRect = new Rect())
                                    using (var circlePath = new Path())
                                    {
                                        ledRect.Left = NormalizeXPosition(l.X);
                                        ledRect.Top = NormalizeYPosition(l.Y);
                                        ledRect.Right = ledRect.Left + ledSize;
                                        ledRect.Bottom = ledRect.Top + ledSize;

                                        circlePath.MoveTo(ledRect.Left, ledRect.Top);
                                        // The circle is centred on the rectangle's top-left
                                        // corner, which is the hold's normalized point, with
                                        // radius ledSize; Right and Bottom play no part in the
                                        // path.
                                        circlePath.AddCircle(ledRect.Left, ledRect.Top, ledSize, Path.Direction.Cw);

                                        canvas.DrawPath(circlePath, ledPaint);

                                        if (!App.MyMoonboard.LedIsHollow)
                                        {
                                            var width = textPaint.MeasureText(l.Name);
                                            // The baseline sits a quarter of the text width below
                                            // the centre. For example, a text width of 20 puts it
                                            // 5 pixels down.
                                            var y = ledRect.Top + (width / 4);

                                            canvas.DrawText(l.Name, ledRect.Left, y, textPaint);
                                        }
                                    }
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Centres text vertically on y by shifting the baseline by the centre of the measured
        /// bounds; GetTextBounds fills the bounds passed in.
        /// </summary>
        public void DrawTextCentred(Canvas canvas, Paint paint, string text, float x, float y, Rect bounds)
        {
            paint.GetTextBounds(text, 0, text.Length, bounds);

            canvas.DrawText(text, x, y - bounds.ExactCenterY(), paint);
        }

        /// <summary>
        /// Board coordinate plus image translation and padding gives a view pixel. Index 1 of the
        /// offset array holds X and index 0 holds Y.
        /// </summary>
        private int NormalizeXPosition(float x)
        {
            return (x + BitmapOffset[1]).ToInt32();
        }

        private int NormalizeYPosition(float y)
        {
            return (y + BitmapOffset[0]).ToInt32();
        }

        Int32[] bitmapOffset;
        /// <summary>
        /// Computed lazily from the image matrix and cached until OnLayout clears it.
        /// </summary>
        Int32[] BitmapOffset
        {
            get
            {
                if (bitmapOffset.IsNull())
                {
                    bitmapOffset = GetBitmapOffset();
                }

                return bitmapOffset;
            }
        }
        /// <summary>
        /// Returns the array as [Y, X]: the matrix translation truncated to int, plus top or left
        /// padding. For example, transY 40.7 with PaddingTop 8 gives 48.
        /// </summary>
        private Int32[] GetBitmapOffset()
        {
            Int32[] offset = new Int32[2];

            float[] f = new float[9];
            ImageMatrix.GetValues(f);

            offset[0] = (int)f[Matrix.MtransY];
            offset[1] = (int)f[Matrix.MtransX];

            var paddingTop = PaddingTop;
            var paddingLeft = PaddingLeft;

            offset[0] += paddingTop;
            offset[1] += paddingLeft;

            return offset;
        }

        /// <summary>
        /// Lays the view out at its current bounds and draws it into a new ARGB bitmap of its size.
        /// A zero width or height makes CreateBitmap throw.
        /// </summary>
        private static Bitmap LoadBitmapFromView(Android.Views.View view)
        {
            Bitmap returnedBitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(returnedBitmap);
            view.Layout(view.Left, view.Top, view.Right, view.Bottom);
            view.Draw(canvas);

            return returnedBitmap;
        }

        /// <summary>
        /// Captures the whole window from the root view and crops off the status bar and a band of
        /// 40 density-adjusted units at the bottom. It then saves the result as moonboard.jpg and
        /// offers it through the chooser. Nothing happens unless the write-permission check passes.
        /// </summary>
        public void SaveImage()
        {
            var activity = (MainActivity)MainActivity.AppMainActivity;

            if (activity.HasWritePermissions("Sharing requires access to your device's storage"))
            {
                var v1 = MainActivity.AppMainActivity.Window.DecorView.RootView;

                var rect = new Rect();
                MainActivity.AppMainActivity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);
                // The top of the visible display frame is taken as the status bar height.
                var statusBarHeight = rect.Top;

                DisplayMetrics displayMetrics = new DisplayMetrics();
                MainActivity.AppMainActivity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

                var screenshot = Bitmap.CreateBitmap(LoadBitmapFromView(v1), 0, statusBarHeight, displayMetrics.WidthPixels, displayMetrics.HeightPixels - statusBarHeight - MainActivity.GetAdjustedValueFromDensityDpi(40));

                // API 24 and later write into the app's personal folder; older versions write
                // under external storage.
                using (var folder = new File((int)Build.VERSION.SdkInt >= 24 ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "MoonBoard"))
                {
                    var path = folder.Path;

                    if (!folder.Exists())
                    {
                        folder.Mkdirs();
                    }

                    // The file name is fixed, so each share overwrites the previous file.
                    var path1 = System.IO.Path.Combine(path, "moonboard.jpg");

                    using (var stream = new FileStream(path1, FileMode.Create))
                    {
                        screenshot.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                        stream.Close();
                        screenshot.Dispose();
                    }

                    using var intent = new Intent(Intent.ActionSend);

                    if ((int)Build.VERSION.SdkInt >= 24)
                    {
                        var f = new File(path1);
                        var photoURI = FileProvider.GetUriForFile(Context, Context.ApplicationContext.PackageName + ".provider", f);
                        intent.SetType("image/*");
                        intent.PutExtra(Intent.ExtraStream, photoURI);
                        intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                    }
                    else
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse("file://" + path1);
                        intent.SetType("image/jpeg");
                        intent.PutExtra(Intent.ExtraStream, uri);
                    }

                    Context.StartActivity(Intent.CreateChooser(intent, "Share " + MoonboardSystem.NewProblem.Name));
                }
            }
        }

        /// <summary>
        /// Saves this view's board area as ImageId.jpg under LocalStorageFolder/MoonBoard.
        /// HasGeneratedMoonBoard is cleared first and ends true if the file is written or already
        /// exists. It stays false if permission is refused or ImageId is empty, and is set back to
        /// false on any exception.
        /// </summary>
        void GenerateMoonBoardImage()
        {
            MoonboardSystem.HasGeneratedMoonBoard = false;

            var activity = (MainActivity)MainActivity.AppMainActivity;

            if (activity.HasWritePermissions("Creating your MoonBoard setup requires access to your device's storage"))
            {
                if (MoonboardSystem.ImageId.IsNotEmpty())
                {
                    var fileName = MoonboardSystem.ImageId + ".jpg";

                    using (var folder = new File(App.LocalStorageFolder, "MoonBoard"))
                    {
                        try
                        {
                            var path = folder.Path;

                            if (!folder.Exists())
                            {
                                folder.Mkdirs();
                            }

                            var path1 = System.IO.Path.Combine(path, fileName);

                            // An existing file is reused rather than rewritten.
                            if (!System.IO.File.Exists(path1))
                            {
                                // NormalizeXPosition(0) and NormalizeYPosition(0) give the image's
                                // top-left pixel in the view. The width and height come from the
                                // last GetBitmapScale call.
                                var screenshot = Bitmap.CreateBitmap(LoadBitmapFromView(this), NormalizeXPosition(0), NormalizeYPosition(0), (int)moonBoardImageWidth, (int)moonBoardImageHeight);

                                using (var stream = new FileStream(path1, FileMode.Create))
                                {
                                    screenshot.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                                    stream.Close();
                                }

                                screenshot.Dispose();

                                MoonboardSystem.HasGeneratedMoonBoard = true;
                            }
                            else
                            {
                                MoonboardSystem.HasGeneratedMoonBoard = true;
                            }
                        }
                        catch (Exception)
                        {
                            MoonboardSystem.HasGeneratedMoonBoard = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the event and touch handlers so MoonboardSystem and touch input stop calling
        /// into this view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            moonboardSystem.CanShareProblem -= MoonboardSystem_CanShareProblem;
            moonboardSystem.WillGenerateMoonBoardImage -= MoonboardSystem_WillGenerateMoonBoardImage;
            Touch -= MoonboardDrawView_Touch;
            gestureDetector?.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// GestureDetector only keeps tracking a gesture when OnDown returns true, so returning
        /// true here lets OnFling fire later.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            if (MoonboardSystem.Locations.IsNotNull())
            {
                // Only Add and Model modes react to a tap: Add edits the hold here, and Model
                // passes it to HoldSelected.
                if (MoonboardSystem.Mode == SystemMode.Add || MoonboardSystem.Mode == SystemMode.Model)
                {
                    if (e.Action == MotionEventActions.Down)
                    {
                        var location = GetLocation(e);

                        if (location.IsNotNull())
                        {
                            if (MoonboardSystem.Mode == SystemMode.Add)
                            {
                                // Tapping a lit hold cycles it. Start becomes Problem. Problem
                                // switches off, and goes back to Start type and colour when
                                // GetLocationType reports Start for its DrawIndex. End switches
                                // off.
                                if (location.Led.SwitchedOn)
                                {
                                    switch (location.Type)
                                    {
                                        case MoveType.Start:
                                            location.Type = MoveType.Problem;
                                            location.Led.Color = MoonboardSystem.ProblemColor;
                                            break;
                                        case MoveType.Problem:
                                            if (MoonboardSystem.GetLocationType(location.DrawIndex) == MoveType.Start)
                                            {
                                                location.Type = MoveType.Start;
                                                location.Led.Color = MoonboardSystem.StartColor;
                                                location.Led.SwitchedOn = false;
                                            }
                                            else
                                            {
                                                location.Led.SwitchedOn = false;
                                            }
                                            break;
                                        case MoveType.End:
                                            location.Led.SwitchedOn = false;
                                            break;
                                    }
                                }
                                else
                                {
                                    // Tapping an unlit hold follows these cases in order. A Start
                                    // hold, once start moves are full, is lit as a Problem hold.
                                    // An End hold, once end moves are full, raises the end-limit
                                    // event. Otherwise the overall move limit is checked before
                                    // the hold is lit.
                                    if (MoonboardSystem.HasReachedMaximumStartMoves && location.Type == MoveType.Start)
                                    {
                                        location.Type = MoveType.Problem;
                                        location.Led.Color = MoonboardSystem.ProblemColor;
                                        location.Led.SwitchedOn = true;
                                    }
                                    else if (MoonboardSystem.HasReachedMaximumEndMoves && location.Type == MoveType.End)
                                    {
                                        MoonboardSystem.RaiseMaximumNumberOfEndMovesReached();
                                    }
                                    else if (MoonboardSystem.HasReachedMaximumMoves)
                                    {
                                        MoonboardSystem.RaiseMaximumNumberOfMovesReached();
                                    }
                                    else
                                    {
                                        location.Led.SwitchedOn = true;
                                    }
                                }

                                // Redraws so the change shows.
                                Invalidate();
                            }
                            else
                            {
                                MoonboardSystem.HoldSelected(location);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A vertical fling counts as a swipe only when it exceeds both values: 300 pixels of
        /// vertical travel and 300 pixels per second of vertical speed.
        /// </summary>
        private static readonly int SWIPE_THRESHOLD = 300;
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 300;

        public enum Direction { up, down, left, right };

        /// <summary>
        /// Acts only in View mode. A long, fast vertical fling requests a swipe up or down; any
        /// other fling maps left or right to the previous or next problem. It returns true in View
        /// mode even when no request matched, for example a slow upward fling.
        /// </summary>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            var flingDetected = false;

            if (MoonboardSystem.Mode == SystemMode.View)
            {
                float diffY = e2.GetY() - e1.GetY();

                float x1 = e1.GetX();
                float y1 = e1.GetY();

                float x2 = e2.GetX();
                float y2 = e2.GetY();

                Direction direction = GetDirection(x1, y1, x2, y2);

                if (Math.Abs(diffY) > SWIPE_THRESHOLD && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    switch (direction)
                    {
                        case Direction.up:
                            {
                                MoonboardSystem.RequestSwipeUp();
                                break;
                            }
                        case Direction.down:
                            {
                                MoonboardSystem.RequestSwipeDown();
                                break;
                            }
                    }
                }
                else
                {
                    switch (direction)
                    {
                        case Direction.left:
                            {
                                MoonboardSystem.RequestChangeProblem(ChangeProblemRequest.Previous);
                                break;
                            }
                        case Direction.right:
                            {
                                MoonboardSystem.RequestChangeProblem(ChangeProblemRequest.Next);
                                break;
                            }
                    }
                }

                flingDetected = true;
            }

            return flingDetected;
        }

        private static bool InRange(double angle, float init, float end)
        {
            return (angle >= init) && (angle < end);
        }

        /// <summary>
        /// Angles are in degrees, counter-clockwise, with up on screen being 90. The ranges are
        /// 45–135 up, 0–45 and 315–360 right, 225–315 down, and the remaining 135–225 left.
        /// </summary>
        private static Direction GetDirection(double angle)
        {
            if (InRange(angle, 45, 135))
            {
                return Direction.up;
            }

            if (InRange(angle, 0, 45) || InRange(angle, 315, 360))
            {
                return Direction.right;
            }

            if (InRange(angle, 225, 315))
            {
                return Direction.down;
            }

            return Direction.left;
        }

        private Direction GetDirection(float x1, float y1, float x2, float y2)
        {
            var angle = GetAngle(x1, y1, x2, y2);

            return GetDirection(angle);
        }

        /// <summary>
        /// Screen Y is flipped so that up is positive. Adding π, then 180 degrees, then wrapping
        /// gives 0–360. For example, straight up: atan2 is 90, plus 180 is 270, plus 180 is 450,
        /// mod 360 is 90; straight down: -90 becomes 270.
        /// </summary>
        private double GetAngle(float x1, float y1, float x2, float y2)
        {
            var rad = Math.Atan2(y1 - y2, x2 - x1) + Math.PI;

            return (rad * 180 / Math.PI + 180) % 360;
        }

        /// <summary>
        /// These callbacks are unused; the false returns leave scroll and single-tap unconsumed.
        /// </summary>
        public void OnLongPress(MotionEvent e) { }
        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
        public void OnShowPress(MotionEvent e) { }
        public bool OnSingleTapUp(MotionEvent e) => false;

        /// <summary>
        /// Hit test: each location gets an LedSize square centred on its normalized point, and the
        /// first square containing the touch wins. The result is null when no square contains it.
        /// </summary>
        Location GetLocation(MotionEvent e)
        {
            float ledSizeOffset = MoonboardSystem.LedSize / 2f;

            return MoonboardSystem.Locations.FirstOrDefault(it =>
                new Rectangle(
                    NormalizeXPosition(it.X - ledSizeOffset),
                    NormalizeYPosition(it.Y - ledSizeOffset),
                    MoonboardSystem.LedSize, MoonboardSystem.LedSize)
                .Contains(e.GetX(), e.GetY()));
        }
    }
}
