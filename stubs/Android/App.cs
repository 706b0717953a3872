// Stand-in for Mono.Android's Android.App namespace: activities and services run as plain objects
// whose lifecycle methods the host calls; dialogs and permission requests wait for the host to answer.
namespace Android.App
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;

    public class Activity : ContextWrapper
    {
        // The activities of the app's one task, oldest first.
        static readonly List<Activity> task = new List<Activity>();
        // Permissions the user has refused at least once (Android then asks for a rationale).
        static readonly HashSet<string> refusedPermissions = new HashSet<string>();
        readonly Dictionary<int, string[]> pendingPermissionRequests = new Dictionary<int, string[]>();

        public Activity() { lock (task) task.Add(this); }

        public virtual Intent Intent { get; set; }

        public bool IsTaskRoot { get { lock (task) return task.Count > 0 && task[0] == this; } }

        public bool IsFinishing { get; private set; }

        public Window Window { get; } = new Window();

        public IWindowManager WindowManager => Window.WindowManager;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public View FindViewById(int id) => Window.DecorView.FindViewById<View>(id);

        public virtual void Finish()
        {
            IsFinishing = true;
            lock (task) task.Remove(this);
        }

        public void RunOnUiThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);

        // Here a long press on any view already builds its context menu (View.PerformLongClick).
        public void RegisterForContextMenu(View view) { }

        // The recents screen is not drawn here.
        public void SetTaskDescription(ActivityManager.TaskDescription taskDescription) { }

        // Requests wait in PendingPermissionRequests until the host answers them as the user would.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            lock (pendingPermissionRequests) pendingPermissionRequests[requestCode] = permissions;
        }

        public IReadOnlyDictionary<int, string[]> PendingPermissionRequests
        {
            get { lock (pendingPermissionRequests) return new Dictionary<int, string[]>(pendingPermissionRequests); }
        }

        // The user's answer to a pending request: records it and reports it to the activity.
        public void AnswerPermissionRequest(int requestCode, bool grant)
        {
            string[] permissions;
            lock (pendingPermissionRequests)
            {
                if (!pendingPermissionRequests.Remove(requestCode, out permissions)) return;
            }
            lock (GrantedPermissions)
            {
                foreach (var permission in permissions)
                {
                    if (grant) GrantedPermissions.Add(permission); else refusedPermissions.Add(permission);
                }
            }
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => grant ? Permission.Granted : Permission.Denied).ToArray());
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            lock (GrantedPermissions) return refusedPermissions.Contains(permission) && !GrantedPermissions.Contains(permission);
        }

        // What Android's activity thread calls to move the activity through its lifecycle (the host does here).
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void PerformStop() => OnStop();

        public void PerformDestroy() => OnDestroy();

        // The back button with nothing left to go back to ends the activity.
        public virtual void OnBackPressed() => Finish();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public class Application : ContextWrapper
    {
        static readonly Application application = new Application();

        // The process's application object.
        public static Context Context => application;
    }

    public abstract class Service : ContextWrapper
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent) => false;
    }

    public enum Result
    {
        Ok = -1,
        Canceled = 0
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string label, int iconRes, int colorPrimary) { Label = label; PrimaryColor = colorPrimary; }

            public TaskDescription(string label, Android.Graphics.Bitmap icon, int colorPrimary) { Label = label; Icon = icon; PrimaryColor = colorPrimary; }

            public string Label { get; }

            public Android.Graphics.Bitmap Icon { get; }

            public int PrimaryColor { get; }
        }
    }

    public class Dialog : Java.Lang.Object
    {
        static readonly List<Dialog> showing = new List<Dialog>();

        // The dialogs on screen, oldest first, for the host to answer.
        public static IReadOnlyList<Dialog> Showing { get { lock (showing) return showing.ToList(); } }

        public bool IsShowing { get { lock (showing) return showing.Contains(this); } }

        public virtual void Show() { lock (showing) { if (!showing.Contains(this)) showing.Add(this); } }

        public virtual void Dismiss() { lock (showing) showing.Remove(this); }
    }

    // The calendar dialog a date field opens; the user sets a date on it.
    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            this.callBack = callBack;
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public DateTime Date { get; }

        // The user picks a date and presses OK: the dialog closes and reports it.
        public void PerformDateSet(DateTime date)
        {
            Dismiss();
            callBack?.Invoke(this, new DateSetEventArgs(date));
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }

            public DateTime Date { get; }
        }
    }

    public class AlertDialog : Dialog
    {
        AlertDialog(Builder builder)
        {
            Title = builder.Title;
            IconId = builder.IconId;
            Items = builder.Items;
            CheckedItem = builder.CheckedItem;
            NegativeButtonText = builder.NegativeButtonText;
            itemClick = builder.ItemClick;
            negativeClick = builder.NegativeClick;
        }

        readonly EventHandler<DialogClickEventArgs> itemClick;
        readonly EventHandler<DialogClickEventArgs> negativeClick;

        public string Title { get; }

        public int IconId { get; }

        public string[] Items { get; }

        public int CheckedItem { get; private set; }

        public string NegativeButtonText { get; }

        // A tap on a single-choice item checks it and reports it; the dialog stays open.
        public void PerformItemClick(int which)
        {
            CheckedItem = which;
            itemClick?.Invoke(this, new DialogClickEventArgs(which));
        }

        // A tap on a button reports it and closes the dialog.
        public void PerformButtonClick(DialogButtonType which)
        {
            if (which == DialogButtonType.Negative) negativeClick?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { Context = context; }

            public Context Context { get; }

            internal string Title { get; private set; }

            internal int IconId { get; private set; }

            internal string[] Items { get; private set; }

            internal int CheckedItem { get; private set; } = -1;

            internal string NegativeButtonText { get; private set; }

            internal EventHandler<DialogClickEventArgs> ItemClick { get; private set; }

            internal EventHandler<DialogClickEventArgs> NegativeClick { get; private set; }

            public Builder SetTitle(string title) { Title = title; return this; }

            public Builder SetIcon(int iconId) { IconId = iconId; return this; }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                Items = items;
                CheckedItem = checkedItem;
                ItemClick = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                NegativeButtonText = text;
                NegativeClick = handler;
                return this;
            }

            public AlertDialog Create() => new AlertDialog(this);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Name { get; set; }

        public string Theme { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }

        public bool MainLauncher { get; set; }

        public bool HardwareAccelerated { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }
    }
}
