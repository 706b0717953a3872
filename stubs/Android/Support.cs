// Stand-in for the Android Support libraries (Android.Support.V4/V7/Design) that the Android head calls.
namespace Android.Support.V4.App
{
    using Android.Content.PM;

    public class FragmentActivity : Android.App.Activity
    {
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public interface IOnRequestPermissionsResultCallback
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults);
        }

        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        public int EnterAnimation { get; private set; }

        public int ExitAnimation { get; private set; }

        public virtual FragmentTransaction SetCustomAnimations(int enter, int exit) { EnterAnimation = enter; ExitAnimation = exit; return this; }
    }
}

namespace Android.Support.V4.Content
{
    using Android.Content;
    using Android.Content.PM;

    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }

    /// <summary>
    /// No path configuration is read and no file is refused; Android's FileProvider maps the file
    /// through the roots declared in its XML meta-data and throws IllegalArgumentException for a
    /// file under none of them.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>content://authority/root/path, the shape Android's FileProvider gives (one root covering the file system).</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse("content://" + authority + "/root" + System.IO.Path.GetFullPath(file.Path));
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }
}

namespace Android.Support.Design.Widget
{
    using System;

    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;

        readonly string text;
        string actionText;
        Action<Android.Views.View> action;

        Snackbar(Android.Views.View view, string text) { this.text = text; View = new Android.Views.View(view.Context); }

        public Android.Views.View View { get; }

        /// <summary>
        /// The duration is ignored and nothing is dismissed on a timer; Android's Make also
        /// searches up from the view for a parent layout to attach the bar to.
        /// </summary>
        public static Snackbar Make(Android.Views.View view, string text, int duration) => new Snackbar(view, text);

        public Snackbar SetAction(string text, Action<Android.Views.View> clickHandler) { actionText = text; action = clickHandler; return this; }

        /// <summary>The snackbar shown last (not an Android member): the host taps its action with PerformAction.</summary>
        public static Snackbar Shown { get; private set; }

        public void Show() { Shown = this; Console.WriteLine("snackbar: " + text + (actionText == null ? "" : " [" + actionText + "]")); }

        /// <summary>A tap on the action button (not an Android member).</summary>
        public void PerformAction() => action?.Invoke(View);
    }
}
