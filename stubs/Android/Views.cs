// Stand-in for Mono.Android's Android.Views namespace: a view keeps its properties and children;
// nothing is drawn on a screen.
namespace Android.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Util;

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80, Center = 17,
        Start = 8388611, End = 8388613,
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
        bool ShowContextMenuForChild(View originalView);
        void CreateContextMenu(IContextMenu menu);
        void RequestLayout();
    }

    public class View : Java.Lang.Object
    {
        ViewGroup.LayoutParams layoutParameters;

        public View(Context context) { Context = context; }

        /// <summary>
        /// The attribute set and style are ignored; Android applies the view's XML attributes, such
        /// as padding, background and visibility, from them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }

        public IViewParent Parent { get; internal set; }

        public View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }

        public int Id { get; set; } = -1;

        public Java.Lang.Object Tag { get; set; }

        public ViewStates Visibility { get; set; }

        public float Alpha { get; set; } = 1;

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public float Rotation { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public ViewGroup.LayoutParams LayoutParameters { get => layoutParameters; set { layoutParameters = value; RequestLayout(); } }

        public Drawable Background { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public bool HasOnClickListeners => click != null;

        /// <summary>
        /// One focused view for the whole process, where Android keeps one per window.
        /// </summary>
        static View focused;

        public bool IsFocused => focused == this;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        // As Android: one view of the window has the focus; the view that loses it is told first.
        public bool RequestFocus()
        {
            // Every view takes the focus and true is returned, whether or not it is Focusable or
            // visible; Android's RequestFocus returns false for such a view.
            if (focused == this)
                return true;
            var old = focused;
            focused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (focused != this)
                return;
            focused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        EventHandler click;

        public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<CreateContextMenuEventArgs> ContextMenuCreated;

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public virtual void Invalidate() { }

        bool layoutRequested;

        // As Android's next layout pass: a laid-out root view is laid out again in its frame.
        public virtual void RequestLayout()
        {
            if (Parent != null)
                Parent.RequestLayout();
            else if (!layoutRequested && Width > 0 && Height > 0)
            {
                layoutRequested = true;
                // Only Layout runs again, with the same bounds and no Measure first, where
                // Android's traversal measures the tree and then lays it out.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { layoutRequested = false; Layout(Left, Top, Right, Bottom); });
            }
        }

        public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }

        public virtual void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Context.GetDrawable(resid); }

        public void SetBackgroundDrawable(Drawable d) { Background = d; }

        public void SetBackground(Drawable background) { Background = background; }

        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

        public void SetWillNotDraw(bool willNotDraw) { }

        public float GetX() => Left + TranslationX;

        public float GetY() => Top + TranslationY;

        public void SetX(float x) { TranslationX = x - Left; }

        public void SetY(float y) { TranslationY = y - Top; }

        public void BringToFront() { (Parent as ViewGroup)?.BringChildToFront(this); }

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        /// <summary>
        /// The whole root frame is given; Android leaves out the status bar and the part the soft
        /// keyboard covers.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var root = RootView;
            outRect.Left = root.Left; outRect.Top = root.Top; outRect.Right = root.Right; outRect.Bottom = root.Bottom;
        }

        // The host/platform drives a view through these as Android's does.
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The spec size is taken in every mode; Android's default gives the suggested minimum
            // size (background or minimum size) when the mode is Unspecified.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }

        public void Layout(int l, int t, int r, int b)
        {
            int oldw = Width, oldh = Height;
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            if (oldw != Width || oldh != Height)
                OnSizeChanged(Width, Height, oldw, oldh);
            // OnLayout runs on every call; Android skips it when the frame has not changed and no
            // layout was requested.
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        protected virtual void OnAttachedToWindow() { }

        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void DispatchDraw(Canvas canvas) { }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A disabled view returns false; on Android a disabled but clickable view still
            // consumes the touch, without clicking.
            if (!Enabled || !Clickable)
                return false;
            // Up clicks wherever the finger lifts and no long press is timed; Android clicks only
            // when Up is still over the view and starts a long click after a timeout.
            if (e.Action == MotionEventActions.Up)
                PerformClick();
            return true;
        }

        public virtual bool PerformClick()
        {
            if (click == null)
                return false;
            click(this, EventArgs.Empty);
            return true;
        }

        public virtual bool PerformLongClick()
        {
            if (LongClick != null)
            {
                var args = new LongClickEventArgs(true);
                LongClick(this, args);
                if (args.Handled)
                    return true;
            }
            return ShowContextMenu();
        }

        public virtual bool ShowContextMenu() => Parent != null && Parent.ShowContextMenuForChild(this);

        protected virtual IContextMenuContextMenuInfo ContextMenuInfo => null;

        // As Android: the view, its listeners, then its parents add their items to the menu.
        public void CreateContextMenu(IContextMenu menu)
        {
            var info = ContextMenuInfo;
            var builder = menu as ContextMenu;
            if (builder != null) builder.CurrentMenuInfo = info;
            OnCreateContextMenu(menu);
            ContextMenuCreated?.Invoke(this, new CreateContextMenuEventArgs(menu, this, info));
            if (builder != null) builder.CurrentMenuInfo = null;
            Parent?.CreateContextMenu(menu);
        }

        protected virtual void OnCreateContextMenu(IContextMenu menu) { }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class CreateContextMenuEventArgs : EventArgs
        {
            public CreateContextMenuEventArgs(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { Menu = menu; V = v; MenuInfo = menuInfo; }

            public IContextMenu Menu { get; }

            public View V { get; }

            public IContextMenuContextMenuInfo MenuInfo { get; }
        }
    }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        View touchTarget;

        protected ViewGroup(Context context) : base(context) { }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public void AddView(View child) { AddView(child, -1); }

        public void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }

        public void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }

        public void AddView(View child, int width, int height) { AddView(child, -1, new LayoutParams(width, height)); }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
            RequestLayout();
        }

        public virtual void RemoveView(View view) { if (children.Remove(view)) view.Parent = null; RequestLayout(); }

        public virtual void RemoveViewAt(int index) { RemoveView(GetChildAt(index)); }

        public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); RequestLayout(); }

        public virtual void BringChildToFront(View child) { if (children.Remove(child)) children.Add(child); }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        protected override void DispatchDraw(Canvas canvas)
        {
            // Each child draws on the same canvas, not moved to the child's position as Android's
            // drawChild does.
            foreach (var c in children.ToArray())
                if (c.Visibility == ViewStates.Visible) c.Draw(canvas);
        }

        // As Android: the touch goes to the topmost visible child under it (in the child's
        // coordinates); if none takes it, this view handles it.
        // The child that took the Down gets the rest of the gesture, wherever the finger goes.
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // No group is asked to intercept, as Android's OnInterceptTouchEvent lets one do, so a
            // parent cannot take a gesture from the child that took its Down.
            if (e.Action == MotionEventActions.Down)
            {
                touchTarget = null;
                for (int i = children.Count - 1; i >= 0 && touchTarget == null; i--)
                {
                    var c = children[i];
                    float x = e.GetX(), y = e.GetY();
                    if (c.Visibility == ViewStates.Visible && x >= c.GetX() && x < c.GetX() + c.Width && y >= c.GetY() && y < c.GetY() + c.Height && DispatchToChild(c, e))
                        touchTarget = c;
                }
                return touchTarget != null || base.DispatchTouchEvent(e);
            }
            var target = touchTarget;
            if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                touchTarget = null;
            return target != null ? DispatchToChild(target, e) : base.DispatchTouchEvent(e);
        }

        static bool DispatchToChild(View child, MotionEvent e)
        {
            float dx = child.GetX(), dy = child.GetY();
            e.OffsetLocation(-dx, -dy);
            bool handled = child.DispatchTouchEvent(e);
            e.OffsetLocation(dx, dy);
            return handled;
        }

        // With no parent this is the window's root: it builds the menu and shows it.
        public virtual bool ShowContextMenuForChild(View originalView)
        {
            if (Parent != null)
                return Parent.ShowContextMenuForChild(originalView);
            var menu = new ContextMenu();
            originalView.CreateContextMenu(menu);
            if (menu.Items.Count == 0)
                return false;
            ContextMenu.Shown = menu;
            return true;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;

        MotionEvent() { }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, RawX = x, RawY = y, MetaState = metaState };

        public static MotionEvent Obtain(MotionEvent other) => (MotionEvent)other.MemberwiseClone();

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public MotionEventActions Action { get; private set; }

        public int MetaState { get; private set; }

        public float RawX { get; private set; }

        public float RawY { get; private set; }

        public float GetX() => x;

        public float GetY() => y;

        public void OffsetLocation(float deltaX, float deltaY) { x += deltaX; y += deltaY; }

        public void Recycle() { }
    }

    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// Fixed pixels; Android's slop and fling limits come from ViewConfiguration and scale with
        /// density.
        /// </summary>
        const float TouchSlop = 8;            // px a finger may wander and still tap
        const float MinimumFlingVelocity = 50; // px/s
        const float MaximumFlingVelocity = 8000;
        const long LongPressTimeout = 500;    // ms

        readonly IOnGestureListener listener;
        MotionEvent down;
        float lastX, lastY;
        bool inTapRegion;

        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = MotionEvent.Obtain(e);
                    lastX = e.GetX(); lastY = e.GetY();
                    inTapRegion = true;
                    // OnShowPress is never called; Android calls it when a Down rests briefly
                    // without moving.
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    if (down == null) return false;
                    float scrollX = lastX - e.GetX(), scrollY = lastY - e.GetY();
                    if (inTapRegion)
                    {
                        float dx = e.GetX() - down.GetX(), dy = e.GetY() - down.GetY();
                        if (dx * dx + dy * dy <= TouchSlop * TouchSlop) return false;
                        inTapRegion = false;
                    }
                    else if (Math.Abs(scrollX) < 1 && Math.Abs(scrollY) < 1) return false;
                    lastX = e.GetX(); lastY = e.GetY();
                    return listener.OnScroll(down, e, scrollX, scrollY);
                case MotionEventActions.Up:
                    if (down == null) return false;
                    var start = down;
                    down = null;
                    long elapsed = e.EventTime - start.EventTime;
                    float mx = e.GetX() - start.GetX(), my = e.GetY() - start.GetY();
                    if (inTapRegion && mx * mx + my * my <= TouchSlop * TouchSlop)
                    {
                        // A long press is found only when the finger lifts after LongPressTimeout
                        // ms within the slop; Android fires OnLongPress from a timer while the
                        // finger is still down.
                        if (elapsed >= LongPressTimeout) { listener.OnLongPress(start); return true; }
                        return listener.OnSingleTapUp(e);
                    }
                    // Velocity is the mean over the whole gesture, not the recent speed Android's
                    // VelocityTracker measures: 300 px in 200 ms gives 1500 px/s.
                    float seconds = Math.Max(elapsed, 1) / 1000f;
                    float vx = Math.Clamp(mx / seconds, -MaximumFlingVelocity, MaximumFlingVelocity);
                    float vy = Math.Clamp(my / seconds, -MaximumFlingVelocity, MaximumFlingVelocity);
                    if (Math.Abs(vx) > MinimumFlingVelocity || Math.Abs(vy) > MinimumFlingVelocity)
                        return listener.OnFling(start, e, vx, vy);
                    return false;
                default:
                    down = null;
                    return false;
            }
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }
    }

    // Applies the end values at once (nothing is animated on a screen) and runs the end action.
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        public ViewPropertyAnimator SetDuration(long duration) => this;

        public ViewPropertyAnimator Alpha(float value) { view.Alpha = value; return this; }

        public ViewPropertyAnimator TranslationX(float value) { view.TranslationX = value; return this; }

        public ViewPropertyAnimator TranslationY(float value) { view.TranslationY = value; return this; }

        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { runnable.Run(); return this; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        IContextMenuContextMenuInfo MenuInfo { get; }

        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IContextMenuContextMenuInfo { }

    public interface IContextMenu
    {
        IContextMenu SetHeaderTitle(string title);

        IContextMenu SetHeaderIcon(int iconRes);

        IMenuItem Add(string title);

        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    // The context menu the platform builds for a long press; Shown is the one on screen now.
    public class ContextMenu : IContextMenu
    {
        public static ContextMenu Shown { get; internal set; }

        internal IContextMenuContextMenuInfo CurrentMenuInfo { get; set; }

        public string HeaderTitle { get; private set; }

        public List<MenuItem> Items { get; } = new List<MenuItem>();

        public IContextMenu SetHeaderTitle(string title) { HeaderTitle = title; return this; }

        public IContextMenu SetHeaderIcon(int iconRes) => this;

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        // The user closes the menu without picking an item.
        public void Cancel() { if (Shown == this) Shown = null; }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title, CurrentMenuInfo);
            Items.Add(item);
            return item;
        }

        public class MenuItem : IMenuItem
        {
            IMenuItemOnMenuItemClickListener listener;

            internal MenuItem(int itemId, string title, IContextMenuContextMenuInfo menuInfo) { ItemId = itemId; Title = title; MenuInfo = menuInfo; }

            public int ItemId { get; }

            public string Title { get; }

            public IContextMenuContextMenuInfo MenuInfo { get; }

            public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener) { listener = menuItemClickListener; return this; }

            // The platform calls this when the user picks the item.
            public bool Invoke() { ContextMenu.Shown = null; return listener != null && listener.OnMenuItemClick(this); }
        }
    }

    public enum WindowFeatures { NoTitle = 1, ActionBar = 8, ActionBarOverlay = 9 }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024, TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = -2147483648,
    }

    [Flags]
    public enum SoftInput { AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    public class Window : Java.Lang.Object
    {
        readonly HashSet<WindowFeatures> features = new HashSet<WindowFeatures>();

        // The decor view fills the screen, as the window manager lays it out.
        public Window()
        {
            var screen = new DisplayMetrics();
            DecorView = new Android.Widget.FrameLayout(null);
            DecorView.Layout(0, 0, screen.WidthPixels, screen.HeightPixels);
        }

        public View DecorView { get; }

        public WindowManagerFlags Flags { get; private set; }

        public SoftInput SoftInputMode { get; private set; }

        public Color StatusBarColor { get; private set; }

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        /// <summary>
        /// Every feature is accepted at any time; Android throws an AndroidRuntimeException once
        /// content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) { features.Add(featureId); return true; }

        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }

        public void ClearFlags(WindowManagerFlags flags) { Flags &= ~flags; }

        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }

        public void SetStatusBarColor(Color color) { StatusBarColor = color; }

        class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    // The one screen of the stand-in device; its size and density are DisplayMetrics' defaults, as
    // the device's Resources report them.
    public class Display : Java.Lang.Object
    {
        internal Display() { }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var screen = new DisplayMetrics();
            outMetrics.WidthPixels = screen.WidthPixels;
            outMetrics.HeightPixels = screen.HeightPixels;
            outMetrics.Density = screen.Density;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        // Reads the layout file Resources/layout/<entry name>.xml next to the program, as aapt would
        // have compiled it: each tag is a view class (a framework short name, or the app's own class by
        // its full name) built with the (Context, IAttributeSet) or (Context) constructor, and
        // android:id names an id of the app's Resource.Id class.
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var file = System.IO.Path.Combine(Android.Content.Res.Resources.Root, "layout", context.Resources.GetResourceEntryName(resource) + ".xml");
            var view = Create(System.Xml.Linq.XElement.Load(file));
            if (root == null) return view;
            // The params are fixed at MatchParent by WrapContent; Android builds them from the
            // layout's own layout_width and layout_height through the root.
            if (!attachToRoot) { view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent); return view; }
            root.AddView(view);
            return root;
        }

        static readonly System.Xml.Linq.XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";

        View Create(System.Xml.Linq.XElement element)
        {
            var name = element.Name.LocalName;
            var type = name.Contains('.')
                ? AppDomain.CurrentDomain.GetAssemblies().Select(it => it.GetType(name)).FirstOrDefault(it => it != null)
                : Type.GetType("Android.Widget." + name) ?? Type.GetType("Android.Views." + name);
            // Tags such as merge and include, which Android's inflater handles itself, have no
            // class here and so throw.
            if (type == null) throw new InvalidOperationException("Binary XML: error inflating class " + name);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? Activator.CreateInstance(type, context, null)
                : Activator.CreateInstance(type, context));
            // android:id is the only attribute read; Android passes all of the element's
            // attributes to the view's constructor.
            var id = (string)element.Attribute(AndroidXml + "id");
            if (id != null)
                view.Id = Android.Content.Res.Resources.IdOf(id);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}
