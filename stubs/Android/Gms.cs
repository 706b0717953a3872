// Stand-in for Google Play services' Android.Gms.Common (availability check): the services count as present here.
namespace Android.Gms.Common
{
    using Android.Content;

    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        GoogleApiAvailability() { }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>Service missing (1), update required (2), disabled (3) or invalid (9) can be fixed by the user.</summary>
        public bool IsUserResolvableError(int errorCode) => errorCode == 1 || errorCode == 2 || errorCode == 3 || errorCode == 9;

        public Android.App.Dialog GetErrorDialog(Android.App.Activity activity, int errorCode, int requestCode) => new Android.App.AlertDialog.Builder(activity).SetTitle("Google Play services error " + errorCode).Create();
    }
}
