/*
 * Two opposite checks of the running device's API level against Lollipop, API 21.
 */
using Android.OS;

namespace IxdeTia.Extensions
{
    public static class XForms
    {
        public static bool IsLollipopOrNewer { get { return Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop; } }
        public static bool IsKitkatOrLower { get { return Build.VERSION.SdkInt < BuildVersionCodes.Lollipop; } }
    }
}
