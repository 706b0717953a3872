// Stand-in for Mono.Android's root Android namespace: the framework's manifest permission names and
// resource ids (real Android values).
namespace Android
{
    public sealed class Manifest
    {
        Manifest() { }

        public sealed class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";

            Permission() { }
        }
    }

    public sealed class Resource
    {
        Resource() { }

        public sealed class Animation
        {
            public const int FadeIn = 17432576;
            public const int FadeOut = 17432577;

            Animation() { }
        }

        public sealed class Id
        {
            public const int Content = 16908290;

            Id() { }
        }
    }
}
