/*
 * Reports animations as disabled in two cases: developer options are on and the animator duration
 * scale is zero, or the device is on Lollipop or later and in power save mode.
 */
using System;
using Android.OS;
using Android.Provider;
using IxdeTia.Helpers;

namespace IxdeTia.Helpers
{
    public class AnimationHelper : IAndroidAnimations
    {
        public bool AnimationsAreDisabled
        {
            get
            {
                // GetFloat without a default throws when the setting is absent. The catch then
                // returns false at once, so the power save check is skipped.
                try
            {
                    // Are we in development mode
                    if (Settings.Global.GetFloat(MainActivity.AppContext.ContentResolver, Settings.Global.DevelopmentSettingsEnabled) != 0)
                    {
                        //If we are and the animator duration scale is set to 0 then we return true
                        if(0f == Settings.Global.GetFloat(MainActivity.AppContext.ApplicationContext.ContentResolver, Settings.Global.AnimatorDurationScale, 1f))
                        {
                            return true; //Animations disabled
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                try
                {
                    // IsPowerSaveMode only exists from API 21, so the version is checked before
                    // the power service is asked.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        var pm = MainActivity.AppContext.GetSystemService("power") as Android.OS.PowerManager;
                        if (pm != null && pm.IsPowerSaveMode)
                        {
                            return true;//Animations disabled
                        }
                    }

                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
