// Stand-in for Mono.Android's Android.Content.PM namespace: the package manager of a device that has
// Bluetooth LE and no other apps installed.
namespace Android.Content.PM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";

        // The hardware of this stand-in device (the Bluetooth stand-in simulates one board).
        static readonly HashSet<string> systemFeatures = new HashSet<string> { FeatureBluetoothLe };

        string ownPackageName;

        internal PackageManager() { }

        // The package the manifest would name: taken from the launcher activity's [Activity(Name = "package.Class")].
        internal string OwnPackageName => ownPackageName ??= FindOwnPackageName();

        public bool HasSystemFeature(string name) => systemFeatures.Contains(name);

        // Only this app is installed, so no other package can be launched.
        public Intent GetLaunchIntentForPackage(string packageName) =>
            packageName == OwnPackageName ? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher) : null;

        static string FindOwnPackageName()
        {
            var name = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Select(t => (Android.App.ActivityAttribute)Attribute.GetCustomAttribute(t, typeof(Android.App.ActivityAttribute), false))
                .FirstOrDefault(a => a != null && a.MainLauncher && a.Name != null && a.Name.Contains('.'))?.Name;
            return name != null ? name.Substring(0, name.LastIndexOf('.')) : System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name.ToLowerInvariant();
        }
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}
