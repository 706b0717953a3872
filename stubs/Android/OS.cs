// Stand-in for Mono.Android's Android.OS namespace: a recent Android version, bundles that keep
// their values, external storage as a folder on this machine.
namespace Android.OS
{
    using System.Collections.Generic;

    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public void PutString(string key, string value) { values[key] = value; }

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
    }

    public static class Build
    {
        public static class VERSION
        {
            // Android 9: the Lollipop-and-later paths of the app run.
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        P = 28
    }

    public interface IParcelable
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        internal PowerManager() { }

        // Battery saver is off here.
        public bool IsPowerSaveMode => false;
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        // The shared storage ("/sdcard") of this stand-in device: a folder in the user's home
        // (or the temp folder when there is none).
        internal static string ExternalStorageRoot
        {
            get
            {
                var home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var root = System.IO.Path.Combine(string.IsNullOrEmpty(home) ? System.IO.Path.GetTempPath() : home, "sdcard");
                System.IO.Directory.CreateDirectory(root);
                return root;
            }
        }

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(ExternalStorageRoot);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(ExternalStorageRoot, type));
    }
}
