// Stand-in for Mono.Android's Android.Provider namespace: system settings kept by the content resolver.
namespace Android.Provider
{
    using System;
    using System.Globalization;
    using Android.Content;

    public sealed class Settings
    {
        Settings() { }

        public sealed class Global
        {
            public const string AnimatorDurationScale = "animator_duration_scale";
            public const string DevelopmentSettingsEnabled = "development_settings_enabled";

            Global() { }

            public static float GetFloat(ContentResolver cr, string name)
            {
                lock (cr.Settings)
                {
                    if (!cr.Settings.TryGetValue(name, out var value)) throw new SettingNotFoundException(name);
                    return float.Parse(value, CultureInfo.InvariantCulture);
                }
            }

            public static float GetFloat(ContentResolver cr, string name, float def)
            {
                lock (cr.Settings) return cr.Settings.TryGetValue(name, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : def;
            }

            public static bool PutFloat(ContentResolver cr, string name, float value)
            {
                lock (cr.Settings) cr.Settings[name] = value.ToString(CultureInfo.InvariantCulture);
                return true;
            }
        }

        public class SettingNotFoundException : Exception
        {
            public SettingNotFoundException(string msg) : base(msg) { }
        }
    }
}
