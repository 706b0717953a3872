// Stand-in for Mono.Android's Android.Widget namespace: widgets keep their properties, children and
// adapters, and raise their events when the host performs a click; nothing is drawn on a screen.
namespace Android.Widget
{
    using System;
    using System.Collections.Generic;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Util;
    using Android.Views;

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The body is empty, so this stub never places its children, unlike Android's
        /// LinearLayout, which lines them up in a row or column when it is laid out.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }

            public LayoutParams(MarginLayoutParams source) : base(source) { }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        string text;

        // As Android's setText: every set tells the TextChanged listeners.
        public string Text
        {
            get => text;
            set
            {
                int before = text?.Length ?? 0;
                text = value;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(value ?? "", 0, before, value?.Length ?? 0));
            }
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public float TextSize { get; set; } = 14;

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; }

        public Android.Text.InputTypes InputType { get; set; }

        public bool IncludeFontPadding { get; private set; } = true;

        public bool SelectAllOnFocus { get; private set; }

        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public void SetText(Java.Lang.ICharSequence text, BufferType type) { Text = text?.ToString(); }

        public void SetTextColor(Color color) { CurrentTextColor = color; }

        /// <summary>
        /// The unit is ignored, so TextSize keeps the raw number. Android converts the size to
        /// pixels by the unit, and its TextSize reports pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { TextSize = size; }

        public void SetIncludeFontPadding(bool includepad) { IncludeFontPadding = includepad; }

        public void SetSelectAllOnFocus(bool selectAllOnFocus) { SelectAllOnFocus = selectAllOnFocus; }

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { CompoundDrawables = new[] { left, top, right, bottom }; }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
    }

    public class ImageView : View
    {
        Matrix imageMatrix;

        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Drawable { get; private set; }

        public Matrix ImageMatrix { get => imageMatrix ??= new Matrix(); set => imageMatrix = value; }

        ScaleType scaleType = ScaleType.FitCenter;

        public ScaleType GetScaleType() => scaleType;

        public void SetScaleType(ScaleType scaleType) { this.scaleType = scaleType; }

        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; RequestLayout(); Invalidate(); }

        // As Android sets the drawing matrix when the view is laid out: FIT_CENTER scales the picture
        // to fit the view, keeping its proportions, and centres it.
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Only FIT_CENTER sets a matrix in this stub. Android's ImageView also computes
            // drawing matrices for CENTER, CENTER_CROP and CENTER_INSIDE.
            if (Drawable == null || scaleType != ScaleType.FitCenter || Drawable.IntrinsicWidth <= 0 || Drawable.IntrinsicHeight <= 0)
                return;
            float scale = Math.Min((float)Width / Drawable.IntrinsicWidth, (float)Height / Drawable.IntrinsicHeight);
            imageMatrix = new Matrix();
            imageMatrix.PostScale(scale, scale);
            imageMatrix.PostTranslate((Width - Drawable.IntrinsicWidth * scale) / 2, (Height - Drawable.IntrinsicHeight * scale) / 2);
        }

        public void SetImageBitmap(Bitmap bm) { SetImageDrawable(bm == null ? null : new BitmapDrawable(Context?.Resources, bm)); }

        public void SetImageResource(int resId) { SetImageDrawable(resId == 0 ? null : Context.GetDrawable(resId)); }

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType(string name) { Name = name; }

            public string Name { get; }

            public static readonly ScaleType Center = new ScaleType("CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
            public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
            public static readonly ScaleType Matrix = new ScaleType("MATRIX");
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
    }

    public interface IAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// The body is empty, so no attached list is told to refresh. Android notifies the
        /// adapter's registered observers, which makes attached lists reload their rows.
        /// </summary>
        public virtual void NotifyDataSetChanged() { }
    }

    public abstract class AdapterView : ViewGroup
    {
        IContextMenuContextMenuInfo contextMenuInfo;

        protected AdapterView(Context context) : base(context) { }

        public int FirstVisiblePosition { get; protected set; }

        public int LastVisiblePosition => FirstVisiblePosition + ChildCount - 1;

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        /// <summary>
        /// This returns null here, unlike Android's AdapterView, which returns the adapter's item
        /// for the position. ListView and ExpandableListView override it.
        /// </summary>
        public virtual Java.Lang.Object GetItemAtPosition(int position) => null;

        /// <summary>
        /// The position itself stands as the id here. Android asks the adapter for the id instead.
        /// </summary>
        protected virtual long GetItemIdAtPosition(int position) => position;

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        // The platform calls this when a row is tapped.
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
                return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        protected override IContextMenuContextMenuInfo ContextMenuInfo => contextMenuInfo;

        // As Android's list: an item long click first, else the context menu of the row.
        public override bool ShowContextMenuForChild(View originalView)
        {
            var row = originalView;
            while (row != null && row.Parent != this) row = row.Parent as View;
            if (row == null)
                return base.ShowContextMenuForChild(originalView);
            int position = FirstVisiblePosition + IndexOfChild(row);
            long id = GetItemIdAtPosition(position);
            if (ItemLongClick != null)
            {
                var args = new ItemLongClickEventArgs(true, this, row, position, id);
                ItemLongClick(this, args);
                if (args.Handled) return true;
            }
            contextMenuInfo = new AdapterContextMenuInfo(row, position, id);
            return base.ShowContextMenuForChild(originalView);
        }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }

            public bool Handled { get; set; }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id) { TargetView = targetView; Position = position; Id = id; }

            public View TargetView { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }

        public ChoiceMode ChoiceMode { get; set; }

        public Drawable Divider { get; set; }

        public int DividerHeight { get; set; }

        public Color CacheColorHint { get; set; }

        public bool ScrollingCacheEnabled { get; set; }

        public bool FastScrollEnabled { get; set; }

        public int Selector { get; private set; }

        public void SetSelector(int resID) { Selector = resID; }

        /// <summary>
        /// Only the first visible position is recorded, clamped at 0. Nothing scrolls and no rows
        /// are laid out until ShowRow attaches one.
        /// </summary>
        public void SetSelection(int position) { FirstVisiblePosition = Math.Max(position, 0); }

        /// <summary>
        /// The offset is ignored and the move is immediate, unlike Android, which animates a scroll
        /// that leaves the row offset pixels below the top.
        /// </summary>
        public void SmoothScrollToPositionFromTop(int position, int offset) { SetSelection(position); }

        // As Android's layout once the list is scrolled to a row: the adapter's view for it is the
        // list's first shown child, where the platform hands it touches.
        public virtual View ShowRow(int position) => AttachRow(Adapter.GetView(position, null, this), position);

        protected View AttachRow(View row, int position)
        {
            RemoveAllViews();
            (row.Parent as ViewGroup)?.RemoveView(row);
            AddView(row);
            FirstVisiblePosition = position;
            return row;
        }

        public override Java.Lang.Object GetItemAtPosition(int position) => Adapter == null || position < 0 || position >= Adapter.Count ? null : Adapter.GetItem(position);

        protected override long GetItemIdAtPosition(int position) => Adapter == null || position < 0 || position >= Adapter.Count ? long.MinValue : Adapter.GetItemId(position);
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        Java.Lang.Object GetGroup(int groupPosition);

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetGroupId(int groupPosition);

        long GetChildId(int groupPosition, int childPosition);

        bool HasStableIds { get; }

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);

        void OnGroupExpanded(int groupPosition);

        void OnGroupCollapsed(int groupPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract bool HasStableIds { get; }

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual void OnGroupExpanded(int groupPosition) { }

        public virtual void OnGroupCollapsed(int groupPosition) { }

        /// <summary>
        /// The body is empty here, as in BaseAdapter, so attached views are not told that the
        /// groups or children changed.
        /// </summary>
        public virtual void NotifyDataSetChanged() { }
    }

    public class ExpandableListView : ListView
    {
        readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }

        public IExpandableListAdapter ExpandableListAdapter { get; private set; }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public Drawable ChildDivider { get; private set; }

        public Drawable GroupIndicator { get; private set; }

        public void SetAdapter(IExpandableListAdapter adapter) { ExpandableListAdapter = adapter; expanded.Clear(); }

        public void SetChildDivider(Drawable childDivider) { ChildDivider = childDivider; }

        public void SetGroupIndicator(Drawable groupIndicator) { GroupIndicator = groupIndicator; }

        public bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);

        public bool ExpandGroup(int groupPosition)
        {
            if (!expanded.Add(groupPosition)) return false;
            ExpandableListAdapter?.OnGroupExpanded(groupPosition);
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition)) return false;
            ExpandableListAdapter?.OnGroupCollapsed(groupPosition);
            return true;
        }

        public override Java.Lang.Object GetItemAtPosition(int position)
        {
            var (group, child) = Unflatten(position);
            if (group < 0) return null;
            return child < 0 ? ExpandableListAdapter.GetGroup(group) : ExpandableListAdapter.GetChild(group, child);
        }

        protected override long GetItemIdAtPosition(int position)
        {
            var (group, child) = Unflatten(position);
            if (group < 0) return long.MinValue;
            return child < 0 ? ExpandableListAdapter.GetGroupId(group) : ExpandableListAdapter.GetChildId(group, child);
        }

        // As Android: a tap on a group header toggles it, a tap on a child raises ChildClick.
        public override bool PerformItemClick(View view, int position, long id)
        {
            var (group, child) = Unflatten(position);
            if (group < 0)
                return base.PerformItemClick(view, position, id);
            if (child < 0)
            {
                if (IsGroupExpanded(group)) CollapseGroup(group); else ExpandGroup(group);
                return true;
            }
            if (ChildClick == null)
                return false;
            var c = new ChildClickEventArgs(true, this, view, group, child, id);
            ChildClick(this, c);
            return c.Handled;
        }

        public override View ShowRow(int position)
        {
            var (group, child) = Unflatten(position);
            var adapter = ExpandableListAdapter;
            return AttachRow(child < 0 ? adapter.GetGroupView(group, IsGroupExpanded(group), null, this)
                : adapter.GetChildView(group, child, child == adapter.GetChildrenCount(group) - 1, null, this), position);
        }

        // Flat list position -> (group, child); child is -1 for a group header.
        (int group, int child) Unflatten(int position)
        {
            if (ExpandableListAdapter == null || position < 0) return (-1, -1);
            int flat = 0;
            for (int g = 0; g < ExpandableListAdapter.GroupCount; g++)
            {
                if (flat++ == position) return (g, -1);
                if (!IsGroupExpanded(g)) continue;
                int n = ExpandableListAdapter.GetChildrenCount(g);
                if (position < flat + n) return (g, position - flat);
                flat += n;
            }
            return (-1, -1);
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }

            public bool Handled { get; set; }

            public ExpandableListView Parent { get; }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public int ChildPosition { get; }

            public long Id { get; }
        }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        /// <summary>
        /// The context and the duration are ignored. Only the text is kept, for Show.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// The text is written to the console, unlike Android, which shows it on screen for a time
        /// chosen by the duration.
        /// </summary>
        public void Show() { Console.WriteLine("toast: " + text); }
    }
}
