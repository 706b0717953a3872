// Stand-in for Mono.Android's Android.Content namespace: contexts hand out the process's shared
// services, intents keep their extras, receivers registered here get the broadcasts sent here.
namespace Android.Content
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content.PM;
    using Android.Content.Res;

    public abstract class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string PowerService = "power";
        public const string ClipboardService = "clipboard";

        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly Dictionary<string, object> services = new Dictionary<string, object>();
        static readonly Resources resources = new Resources();
        static readonly AssetManager assets = new AssetManager();
        static readonly ContentResolver contentResolver = new ContentResolver();
        static readonly PackageManager packageManager = new PackageManager();
        // Runtime permissions the user has granted to this app.
        internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        protected Context() { }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => packageManager.OwnPackageName;

        public virtual PackageManager PackageManager => packageManager;

        public virtual Resources Resources => resources;

        public virtual AssetManager Assets => assets;

        public virtual ContentResolver ContentResolver => contentResolver;

        public virtual Resources.Theme Theme { get; } = new Resources.Theme();

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        // The style resource the theme is built from.
        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid) { ThemeResId = resid; }

        // No other app runs here: the started intent is printed on the program's output.
        public virtual void StartActivity(Intent intent) => Console.WriteLine("started intent: " + intent);

        // One shared object per service name, as Android gives each process.
        public virtual object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    // Only these three names give a service here; any other name gives null,
                    // including names Android does serve, and that null is cached for the name.
                    service = name switch
                    {
                        BluetoothService => new Android.Bluetooth.BluetoothManager(),
                        PowerService => new Android.OS.PowerManager(),
                        ClipboardService => new ClipboardManager(),
                        _ => null
                    };
                    services[name] = service;
                }
                return service;
            }
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            // Only permissions added to GrantedPermissions count here, so install-time (normal)
            // permissions are denied, whereas Android reports those declared in the manifest as
            // granted.
            lock (GrantedPermissions) return GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((receiver, filter));
            // Always null here; Android returns the current sticky broadcast that matches the
            // filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver);
            }
        }

        // Delivers the intent on the main thread to every registered receiver whose filter has its action.
        public virtual void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> matching;
            // Matching looks only at the action, because filters here hold no categories, data or
            // type, unlike Android's.
            lock (receivers) matching = receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            foreach (var receiver in matching)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => receiver.OnReceive(this, intent));
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }

        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }
    }

    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        readonly HashSet<string> categories = new HashSet<string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public string Action { get; set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; set; }

        public ICollection<string> Categories => categories;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public Intent AddCategory(string category) { categories.Add(category); return this; }

        public bool HasCategory(string category) => categories.Contains(category);

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent SetType(string type) { Type = type; return this; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }

        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }

        public Intent PutExtra(string name, Android.OS.IParcelable value) { extras[name] = value; return this; }

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;

        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        // The action, type, and the title, text, stream and offered intent among the extras.
        public override string ToString() => string.Join(", ", new[] { Action, Type == null ? null : "type " + Type }
            .Concat(new[] { (ExtraTitle, "title"), (ExtraText, "text"), (ExtraStream, "stream"), (ExtraIntent, "intent") }
                .Where(it => extras.ContainsKey(it.Item1))
                .Select(it => it.Item2 + (extras[it.Item1] is Intent offered ? " {" + offered + "}" : " " + extras[it.Item1])))
            .Where(it => it != null));
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter(string action) { actions.Add(action); }

        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException() { }

        public ActivityNotFoundException(string message) : base(message) { }
    }

    public enum DialogButtonType
    {
        Negative = -2
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    public class ClipData : Java.Lang.Object
    {
        ClipData(string label, string text) { Label = label; Text = text; }

        public string Label { get; }

        public string Text { get; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }
}
