// Stand-in for Mono.Android's Android.Provider namespace: the system settings, none of which is set here.
namespace Android.Provider
{
    using System;
    using Android.Content;

    public sealed class Settings
    {
        Settings() { }

        public sealed class Global
        {
            public const string AnimatorDurationScale = "animator_duration_scale";
            public const string DevelopmentSettingsEnabled = "development_settings_enabled";

            Global() { }

            // No setting is set on this device, as on one whose developer options were never opened.
            public static float GetFloat(ContentResolver cr, string name) => throw new SettingNotFoundException(name);

            public static float GetFloat(ContentResolver cr, string name, float def) => def;
        }

        public class SettingNotFoundException : Exception
        {
            public SettingNotFoundException(string msg) : base(msg) { }
        }
    }
}
