/*
 * The app's Android entry activity. OnCreate closes a duplicate launcher instance, switches from
 * the splash theme, and starts Xamarin.Essentials and OneSignal. It also creates the Workunit
 * database in the personal folder and, when Google Play services are present, syncs the push token
 * to settings and the server. It then starts Xamarin.Forms and loads the shared App. The App push
 * and login events are handled by methods here that register or unregister the device token.
 * Location and storage permission requests end in OnRequestPermissionsResult, which connects
 * Bluetooth or raises App storage events. Opened notifications are routed to App loaders by their
 * body text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using IxdeTia.Data;
using IxdeTia.DataViews;
using Java.Lang;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Android.App.Application;
using Android.Gms.Common;
using Android.Util;
using System.Threading.Tasks;
using Android.Graphics;
using System.Net;
using IxdeTia.Pages;
using IxdeTia.Extensions;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Linq;
using Android.Bluetooth;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Android.Support.V4.App;
using Android.Provider;
using Android.Views;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Media;
using Android.Support.Design.Widget;

namespace IxdeTia
{
    /// <summary>
    /// SingleTask keeps one instance per task. The splash theme set here is replaced in OnCreate
    /// before the activity's content is built.
    /// </summary>
    [Activity(Label = "IxdeTia", Name = "com.ixdetia.moonboard.MainActivity", Theme = "@style/MoonTheme.Splash", LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustResize, MainLauncher = true, HardwareAccelerated = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Request code passed to the Play services error dialog in IsPlayServicesAvailable.
        /// </summary>
        const int PLAY_SERVICES_RESOLUTION_REQUEST = 9000;
        /// <summary>
        /// Request codes used when asking for a permission and matched again in
        /// OnRequestPermissionsResult.
        /// </summary>
        const int RequestBluetoothFineId = 1;
        const int RequestStorageId = 10;
        const int RequestWifiId = 100;

        /// <summary>
        /// Both statics are set in OnCreate and read through AppContext and AppMainActivity, so
        /// they are null until the first OnCreate runs.
        /// </summary>
        private static Context context;
        private static Activity appMainActivity;
        /// <summary>
        /// Root content view, looked up lazily as the Snackbar anchor before a permission request.
        /// </summary>
        private Android.Views.View layout;
        /// <summary>
        /// Filled on the first call of the float overload of GetAdjustedValueFromDensityDpi and
        /// reused after that.
        /// </summary>
        private static DisplayMetrics metrics;

        protected override void OnCreate(Bundle bundle)
        {

            // A non-root activity started by a launcher MAIN intent means the task already has an
            // instance, so this copy closes and the existing one shows.
            if (!IsTaskRoot
                && Intent.HasCategory(Intent.CategoryLauncher)
                && Intent.Action != null && Intent.Action.Equals(Intent.ActionMain))
            {
                // Android requires the base OnCreate to run even when the activity finishes at
                // once.
                base.OnCreate(bundle);
                Finish();
                return;
            }

            // RequestFeature must be called before any content is set, so it comes before
            // base.OnCreate and LoadApplication.
            Window.RequestFeature(WindowFeatures.ActionBar);

            // Switching away from the splash theme before base.OnCreate makes the real theme apply
            // to the activity's views.
            SetTheme(Resource.Style.MoonTheme);

            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            
            // Notifications that arrive while the app is in focus are still shown as system
            // notifications. Opens are handled by HandleNotificationOpened.
            OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID")
                        .HandleNotificationReceived(HandleNotificationReceived)
                        .HandleNotificationOpened(HandleNotificationOpened)
                        .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                        .Settings(new Dictionary<string, bool>() {
                        { "kOSSettingsKeyAutoPrompt", true },
                      { "kOSSettingsKeyInAppLaunchURL", false } })
                        .EndInit();

            // Workunit needs DatabasePath set before Initialize is called.
            App.LocalStorageFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            App.Workunit = new Workunit()
            {
                DatabasePath = App.LocalStorageFolder
            };

            App.Workunit.Initialize();

            // When this is false, a dialog may be showing or the activity may be finishing, and
            // the token callback is not registered.
            var isGooglePlayService = IsPlayServicesAvailable();
            
            if (isGooglePlayService)
            {                
                //Note that the OneSignal Id changes each time a device is re-loaded. This can happen from time
                //to time due to device updates.
                try
                {
                    // Example: settings hold token "A" and OneSignal reports "B". Settings are
                    // updated to "B" with the player id. If the user has logged in, the server is
                    // sent "B" with OldToken "A". An empty or unchanged token does nothing.
                    OneSignal.Current.IdsAvailable(async (playerID, pushToken) =>
                    {
                        if (pushToken.IsNotEmpty() && (App.Settings.DeviceToken != pushToken))
                        {
                            var oldToken = App.Settings.DeviceToken;

                            App.Settings.DeviceToken = pushToken;
                            App.Settings.OneSignalId = playerID;
                            App.Settings.Update();

                            // When the user has not logged in, the token is only stored, and
                            // App_OnHasLoggedIn registers it later.
                            if (App.Settings.HasLoggedIn)
                            {
                                await RegisterDeviceTokenAsync(oldToken);
                            }
                        }
                    });
                }

                catch (System.Exception)
                {

                }
            }

            // Forms.Init must come before the custom renderer setup and LoadApplication.
            Forms.Init(this, bundle);

            //Initialise renderer for custom circle images.
            ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer.Init();
            
            // The status bar color set below only takes effect once translucency is cleared and
            // the window draws system bar backgrounds.
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus);

            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.SetStatusBarColor(global::Xamarin.Forms.Color.FromHex("#ff343434").ToAndroid());
            }

            context = ApplicationContext;
            appMainActivity = this;

            // These three handlers are removed again in OnDestroy.
            App.OnRegisterForPushNotifications += App_OnRegisterForPushNotifications;
            App.OnUnRegisterForPushNotifications += App_OnUnRegisterForPushNotifications;
            App.OnHasLoggedIn += App_OnHasLoggedIn; 

            // The validation callback is added only on KitKat or lower. OnDestroy removes it under
            // the same check.
            if (XForms.IsKitkatOrLower)
            {
                ServicePointManager.ServerCertificateValidationCallback += CertHandler;
            }

            // Runs last, so the App sees the storage folder, Workunit, settings and handlers
            // already set up.
            LoadApplication(App.Instance);
        }

        /// <summary>
        /// Any SSL policy error rejects the connection. Otherwise the decision goes to
        /// App.CompletedHttpsHandshake with the certificate subject.
        /// </summary>
        private bool CertHandler(object sender, X509Certificate c, X509Chain chain, SslPolicyErrors error)
        {
            if (error != SslPolicyErrors.None)
            {
                return false;
            }

            return App.CompletedHttpsHandshake(c.Subject);
        }
        //Handles the removal of a device token from the server, used on device changes and logout.
        private async void App_OnUnRegisterForPushNotifications(object sender, EventArgs e)
        {
            // The local OneSignal subscription is turned off first, then the server is asked to
            // drop the stored token and OneSignal id.
            try
            {
                OneSignal.Current.SetSubscription(false);

                var payload = new PushPayloadView()
                {
                    DeviceToken = App.Settings.DeviceToken,
                    OneSignalId = App.Settings.OneSignalId
                };

                await RestApi.Instance.UnRegisterDeviceTokenAsync(payload);
            }

            catch (NullReferenceException)
            {
                
            }
        }

        //This is the first time the user has requested push notifications so we can then show them available.
        private async void App_OnHasLoggedIn(object sender, EventArgs e)
        {
            // No old token is passed, so the server gets only the current token and id.
            await RegisterDeviceTokenAsync();
        }

        //Handles the installation or subscription of user to OneSignal push notifications.
        private async void App_OnRegisterForPushNotifications(object sender, EventArgs e)
        {
            // Turns the OneSignal subscription on before registering the stored token with the
            // server.
            OneSignal.Current.SetSubscription(true);

            await RegisterDeviceTokenAsync();
        }
        //This handles the changing of a tokenId.
        private async Task RegisterDeviceTokenAsync(string oldToken = null)
        {
            // OldToken is null except when the OneSignal callback in OnCreate reports a changed
            // token.
            var payload = new PushPayloadView()
            {
                DeviceToken = App.Settings.DeviceToken,
                OneSignalId = App.Settings.OneSignalId,
                OldToken = oldToken
            };

            await RestApi.Instance.RegisterDeviceTokenAsync(payload);            
        }

        /// <summary>
        /// Converts dp to pixels with the main activity's display metrics, read once and cached. It
        /// needs AppMainActivity to be set. Example: at density 2, 10 gives 20.
        /// </summary>
        public static float GetAdjustedValueFromDensityDpi(float value)
        {
            if (metrics == null)
            {
                metrics = new DisplayMetrics();
                AppMainActivity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            }

            return TypedValue.ApplyDimension(ComplexUnitType.Dip, value, metrics);
        }

        /// <summary>
        /// Reads the application context's metrics on every call and truncates. Example: 3 dp at
        /// density 1.5 gives 4.5, which becomes 4.
        /// </summary>
        public static int GetAdjustedValueFromDensityDpi(int value)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, value, AppContext.Resources.DisplayMetrics);
        }

        #region Lifecycle

        protected override void OnResume()
        {
            base.OnResume();

            // On Lollipop and later, sets the recents entry to a null label, the logo and a fixed
            // color on every resume.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                using (var value = new TypedValue())
                {
                    Theme.ResolveAttribute(Resource.Attribute.colorPrimary, value, true);

                    var icon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.logo);
                    ActivityManager.TaskDescription taskDesc = default;

                    // From API 28 the resource-id constructor is used. Older versions get the
                    // decoded bitmap.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                    {
                        taskDesc = new ActivityManager.TaskDescription(null, Resource.Drawable.logo, Xamarin.Forms.Color.FromHex("#ff343434").ToAndroid());
                    }
                    else
                    {
                        taskDesc = new ActivityManager.TaskDescription(null, icon, Xamarin.Forms.Color.FromHex("#ff343434").ToAndroid());
                    }

                    using (taskDesc)
                    {
                        SetTaskDescription(taskDesc);
                        // The bitmap is decoded on both branches and recycled once the task
                        // description is applied.
                        icon.Recycle();
                    }
                }

            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // When request code 2 returns canceled, Bluetooth is disconnected.
            if (requestCode == 2 && resultCode == Result.Canceled)
            {
                App.BluetoothSystem.Disconnect();
            }
        }
        #endregion

        //Static access to the current app context
        public static Context AppContext
        {
            get { return context; }
        }

        public static Activity AppMainActivity
        {
            get { return appMainActivity; }
        }

        #region Permissions
        /// <summary>
        /// Returns true only for ConnectionResult.Success. A resolvable error shows Google's
        /// dialog, and any other error finishes the activity. Both failure paths return false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);

            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    GoogleApiAvailability.Instance.GetErrorDialog(this, resultCode, PLAY_SERVICES_RESOLUTION_REQUEST).Show();
                }

                else
                {
                    Finish();
                }
                return false;
            }

            return true;
        }

        public bool HasBluetoothPermissions()
        {
            // Permission is checked on every version, but a request is only made from API 23.
            // Below that the method returns true.
            var granted = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted;

            if ((int)Build.VERSION.SdkInt >= 23 && !granted)
            {
                RequestBluetoothPermission();
                // False means a request is under way. A grant later connects Bluetooth from
                // OnRequestPermissionsResult.
                return false;
            }

            return true;
        }
                
        public bool HasWritePermissions(string message)
        {
            // On API 23 and above without write access, the request starts and false is returned.
            // The App storage events report the outcome later.
            if ((int)Build.VERSION.SdkInt >= 23 && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != (int)Permission.Granted)
            {
                RequestStoragePermission(message);

                return false;
            }

            return true;
        }

        public void RequestBluetoothPermission()
        {
            // The Snackbar in ShowSnackBar needs this anchor, so it is found before either branch
            // runs.
            if (layout.IsNull())
            {
                layout = FindViewById(Android.Resource.Id.Content);
            }
                        
            var permissionMessage = @"To find the MoonBoard you need to allow access to your device's location.";

            // The rationale Snackbar is used only from API 29 when Android says a rationale should
            // be shown. Otherwise the system dialog opens directly.
            if (((int)Build.VERSION.SdkInt >= 29 && ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation)))
            {
                ShowSnackBar(permissionMessage + " ", Android.Manifest.Permission.AccessFineLocation, RequestBluetoothFineId);
            }

            else
            {               
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.AccessFineLocation }, RequestBluetoothFineId);
            }
        }

        public void RequestStoragePermission(string message)
        {
            if (layout.IsNull())
            {
                layout = FindViewById(Android.Resource.Id.Content);
            }
                                                
            // Unlike the location request, the rationale here is shown on any version and uses the
            // caller's message.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
            {                                
                ShowSnackBar(message, Android.Manifest.Permission.WriteExternalStorage, RequestStorageId);
            }
            else
            {               
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, RequestStorageId);
            }
        }
      
        private void ShowSnackBar(string message, string permission, int requestCode)
        {
            // The Snackbar stays until the user acts. Tapping OK makes the same permission request
            // with the same code, so the result comes back through OnRequestPermissionsResult.
            var snack = Snackbar.Make(layout, message, Snackbar.LengthIndefinite)
                .SetAction("OK", delegate
                {
                    ActivityCompat.RequestPermissions(this, new string[] { permission }, requestCode);
                });

            snack.View.SetBackgroundColor(Android.Graphics.Color.White);

            snack.Show();
        }
       
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == RequestBluetoothFineId)
            {
                // Only one permission is requested, so exactly one Granted result counts as a
                // grant. An empty array, such as from an interrupted request, takes the else
                // branch.
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    App.BluetoothSystem.Connect();
                }

                else
                {
                    base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                }
            }

            if (requestCode == RequestStorageId)
            {
                //If we get authorised we dump android notes into database.
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    // On a grant only the authorised event is raised. On a refusal the
                    // not-authorised event is raised before the base call.
                    App.RaiseAndroidAuthorisedStorageEvent();
                }

                else
                {
                    App.RaiseAndroidNotAuthorisedStorageEvent();

                    base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                }
            }
        }

        #endregion
        protected override void OnDestroy()
        {
            // Undoes the registrations made in OnCreate under the same conditions.
            base.OnDestroy();
           
            if (XForms.IsKitkatOrLower)
            {
                ServicePointManager.ServerCertificateValidationCallback -= CertHandler;
            }

            App.OnRegisterForPushNotifications -= App_OnRegisterForPushNotifications;
            App.OnUnRegisterForPushNotifications -= App_OnUnRegisterForPushNotifications;
            App.OnHasLoggedIn -= App_OnHasLoggedIn;

            try
            {
                // The filter state is saved only when the Moonboard view model was ever loaded.
                // Any exception while saving is swallowed so shutdown continues.
                if (App.IsLoaded<MoonboardViewModel>())
                {
                    var vm = (App.Locator.Moonboard as ProblemsViewModel);

                    vm.DataSource.SaveFilterState();
                }
            }
            catch
            {

            }
        }

        #region Push Notifications

        /// <summary>
        /// Called when a notification arrives.
        /// </summary>
        /// <param name="notification"></param>
        static void HandleNotificationReceived(OSNotification notification)
        {    
        }

        /// <summary>
        /// Function is called when the user opens a notification.
        /// </summary>
        /// <param name="result"></param>
        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            // Only a plain open with a notification and payload is handled. The body text is
            // matched in order, and the first phrase found picks the loader. A body with none of
            // the phrases does nothing.
            try
            {
                if (result.notification.IsNotNull() && result.notification.payload.IsNotNull() &&
                   (result.action.type == OSNotificationAction.ActionType.Opened))
                {
                    if (result.notification.payload.body.Contains("sent you a contact request"))
                    {
                        //Load all pending contact requests where contacts are null.
                         App.LoadPendingContacts();
                    }

                    else if (result.notification.payload.body.Contains("has shared a List called"))
                    {
                        // Loads the shared lists after a list-share notification is opened.
                        App.LoadSharedLists();
                    }

                    else if (result.notification.payload.body.Contains("has accepted your request to share lists"))
                    {
                        // Loads the contacts after a notification that a share request was
                        // accepted is opened.
                        App.LoadContacts();
                    }
                }
            }

            catch (System.Exception)
            {
                
            }
        }
        #endregion
    }
}
