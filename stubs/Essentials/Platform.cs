// Stand-in for Xamarin.Essentials' Platform on Android. Init hands Essentials the activity; none of
// the members used here (FileSystem, Connectivity, Map, TextToSpeech, VersionTracking) needs it.
namespace Xamarin.Essentials
{
    using Android.App;
    using Android.OS;

    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
    }
}
