// Stand-in for Xamarin.Forms.Platform.Android's renderers: renderer bases that follow their element
// and hold a native control, the built-in renderers the Android head derives from, the export attributes, and
// the colour and image helpers (headless: nothing is drawn).
namespace Xamarin.Forms
{
    using System;

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms.Internals;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Views;
    using AView = global::Android.Views.View;

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        bool disposed;

        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// Setting an element here only swaps the PropertyChanged handler and raises
        /// OnElementChanged; unlike Forms, whose renderer also makes and attaches renderers for the
        /// element's children, child renderers here come from Platform alone.
        /// </summary>
        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        /// <summary>
        /// Lays out nothing in this stub, where Forms' renderer lays out the renderers of its
        /// element's children; a page's children are placed only by Platform's LayoutRenderer.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                disposed = true;
                if (Element != null)
                {
                    Element.PropertyChanged -= OnElementPropertyChanged;
                    if (Platform.GetRenderer(Element) == this)
                        Platform.SetRenderer(Element, null);
                    Element = null;
                }
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : Xamarin.Forms.View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        // As Forms' Android renderers: the native control fills the renderer.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Control?.Layout(0, 0, r - l, b - t);
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
            // As Forms: the native view's focus is the element's.
            control.FocusChange += (s, a) => { if (Element != null) ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, a.HasFocus); };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }

    public class ViewRenderer : ViewRenderer<Xamarin.Forms.View, AView>
    {
        public ViewRenderer(Context context) : base(context) { }
    }

    // Text typed into the native field reaches the element, and the element's text reaches the field.
    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        /// <summary>
        /// Only Text is carried between element and field here, unlike Forms' renderer, which also
        /// applies placeholder, colours, font, keyboard and other Entry properties.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new global::Android.Widget.EditText(Context));
                Control.TextChanged += (s, a) => { if (Element != null && Element.Text != Control.Text) ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, Control.Text); };
            }
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control.Text != Element.Text)
                Control.Text = Element.Text;
            base.OnElementPropertyChanged(sender, e);
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, global::Android.Widget.EditText>
    {
        public EditorRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new global::Android.Widget.EditText(Context));
                Control.TextChanged += (s, a) => { if (Element != null && Element.Text != Control.Text) ((IElementController)Element).SetValueFromRenderer(Editor.TextProperty, Control.Text); };
            }
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Editor.TextProperty.PropertyName && Control.Text != Element.Text)
                Control.Text = Element.Text;
            base.OnElementPropertyChanged(sender, e);
        }
    }

    // The field shows the selected item; choosing is done on the element.
    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
            if (e.NewElement != null)
                Control.Text = SelectedText();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName)
                Control.Text = SelectedText();
            base.OnElementPropertyChanged(sender, e);
        }

        string SelectedText() => Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : null;
    }

    // A tap on the field opens the date dialog at the element's date; the date set there is the element's.
    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText>
    {
        public DatePickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new global::Android.Widget.EditText(Context));
                Control.Click += (s, a) => new global::Android.App.DatePickerDialog(Context, (o, set) => Element.Date = set.Date, Element.Date.Year, Element.Date.Month - 1, Element.Date.Day).Show();
            }
            if (e.NewElement != null)
                Control.Text = e.NewElement.Date.ToString(e.NewElement.Format);
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
                Control.Text = Element.Date.ToString(Element.Format);
            base.OnElementPropertyChanged(sender, e);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context) { }

        /// <summary>
        /// Only Text reaches the native view here; Forms' renderer also applies FormattedText,
        /// colours, font and alignment.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.TextView(Context));
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName)
                Control.Text = Element.Text;
            base.OnElementPropertyChanged(sender, e);
        }
    }

    // A click on the native button is a click on the element.
    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new global::Android.Widget.Button(Context));
                // A click raises only Clicked here; Forms' renderer also sends Pressed and
                // Released from touches on the button.
                Control.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
            }
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Button.TextProperty.PropertyName)
                Control.Text = Element.Text;
            base.OnElementPropertyChanged(sender, e);
        }
    }

    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        public ImageRenderer(Context context) : base(context) { }

        /// <summary>
        /// The native view is made but never given the element's Source here, unlike Forms'
        /// renderer, which loads the image into it.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.ImageView(Context));
            base.OnElementChanged(e);
        }
    }

    // The native web view loads the element's address (nothing is shown); its client tells the element,
    // as Android's does: Navigating as the page starts, Navigated as it finishes (Failure after an error).
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>, IWebViewDelegate
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new global::Android.Webkit.WebView(Context));
                Control.SetWebViewClient(new Client(this));
            }
            base.OnElementChanged(e);
            e.NewElement?.Source?.Load(this);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Element.Source?.Load(this);
        }

        public void LoadUrl(string url) => Control.LoadUrl(url);

        // The app gives its web views addresses only.
        public void LoadHtml(string html, string baseUrl) { }

        class Client : global::Android.Webkit.WebViewClient
        {
            readonly WebViewRenderer renderer;
            WebNavigationResult result;

            public Client(WebViewRenderer renderer) { this.renderer = renderer; }

            /// <summary>
            /// Cancel set by a Navigating handler is not read here, where Forms' client stops
            /// loading the page; LoadHtml is also empty, so an HTML source shows nothing, unlike
            /// Forms, which loads the HTML with its base URL.
            /// </summary>
            public override void OnPageStarted(global::Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                result = WebNavigationResult.Success;
                renderer.Element?.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url));
            }

            public override void OnReceivedError(global::Android.Webkit.WebView view, global::Android.Webkit.ClientError errorCode, string description, string failingUrl) => result = WebNavigationResult.Failure;

            public override void OnPageFinished(global::Android.Webkit.WebView view, string url) =>
                renderer.Element?.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
        }
    }

    // The native list holds the element's items (a row click on it is the host's "row" command).
    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new global::Android.Widget.ListView(Context));
                Control.ItemLongClick += (s, a) => a.Handled = ((ListViewAdapter)Control.Adapter).ShowContextActions(a.Position);
            }
            if (e.NewElement != null)
                Control.Adapter = new ListViewAdapter(Context, e.NewElement);
            base.OnElementChanged(e);
        }
    }

    // Items are read from the element each time, so the list follows its ItemsSource.
    sealed class ListViewAdapter : global::Android.Widget.BaseAdapter
    {
        readonly Context context;
        readonly ListView listView;

        public ListViewAdapter(Context context, ListView listView)
        {
            this.context = context;
            this.listView = listView;
        }

        ITemplatedItemsView<Cell> Items => listView;

        // As Forms' Android list: a grouped list's rows are each group's header, then its items.
        System.Collections.Generic.List<(Cell Cell, object Item)> Rows()
        {
            var rows = new System.Collections.Generic.List<(Cell, object)>();
            var templated = Items.TemplatedItems;
            for (int i = 0; i < templated.Count; i++)
            {
                if (!listView.IsGroupingEnabled)
                {
                    rows.Add((templated[i], templated[i].BindingContext));
                    continue;
                }
                var group = templated.GetGroup(i);
                rows.Add((group.HeaderContent, group.HeaderContent.BindingContext));
                foreach (var cell in group)
                    rows.Add((cell, cell.BindingContext));
            }
            return rows;
        }

        public override int Count => Rows().Count;

        // As Forms' list on a long press: a cell's context actions are offered (here as a context
        // menu) and the press is taken; a cell without them leaves it to the list.
        public bool ShowContextActions(int position)
        {
            var cell = Rows()[position].Cell;
            if (!cell.HasContextActions)
                return false;
            var menu = new global::Android.Views.ContextMenu();
            foreach (var action in cell.ContextActions)
                menu.Add(action.Text).SetOnMenuItemClickListener(new ContextActionClick(action));
            global::Android.Views.ContextMenu.Shown = menu;
            return true;
        }

        sealed class ContextActionClick : Java.Lang.Object, IMenuItemOnMenuItemClickListener
        {
            readonly MenuItem action;

            public ContextActionClick(MenuItem action) { this.action = action; }

            public bool OnMenuItemClick(IMenuItem item)
            {
                ((IMenuItemController)action).Activate();
                return true;
            }
        }

        public override Java.Lang.Object GetItem(int position) => new JavaObjectWrapper(Rows()[position].Item);

        public override long GetItemId(int position) => position;

        public override AView GetView(int position, AView convertView, ViewGroup parent)
        {
            var cell = Rows()[position].Cell;
            var renderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell) ?? new CellRenderer();
            // As Forms' Android list: each row is a layout holding the cell's view.
            var row = convertView as global::Android.Widget.LinearLayout ?? new global::Android.Widget.LinearLayout(context);
            var view = renderer.GetCell(cell, row.ChildCount > 0 ? row.GetChildAt(0) : null, parent, context);
            row.RemoveAllViews();
            row.AddView(view);
            return row;
        }
    }

    // A .NET item handed to Java, as Mono.Android's own (internal) wrapper: the item is its Instance.
    sealed class JavaObjectWrapper : Java.Lang.Object
    {
        public JavaObjectWrapper(object instance) { Instance = instance; }

        public object Instance { get; }
    }

    public class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        /// <summary>
        /// A cell with no registered renderer gets the reused view, or a new blank one, here;
        /// Forms' cell renderers build a view from the cell's content.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context) => convertView ?? new AView(context);
    }

    /// <summary>
    /// Adds nothing in this stub, so a ViewCell's View is not rendered, unlike Forms, whose
    /// ViewCellRenderer shows that View in the row.
    /// </summary>
    public class ViewCellRenderer : CellRenderer
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Xamarin.Forms.Color self)
        {
            return new global::Android.Graphics.Color((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }

    // A file image is decoded from the file of that name (null when there is none).
    public sealed class FileImageSourceHandler : IRegisterable
    {
        /// <summary>
        /// A name that is not an existing file gives null here, where Forms falls back to the app's
        /// drawable resources of that name.
        /// </summary>
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var file = (imagesource as FileImageSource)?.File;
            return Task.FromResult(file != null && File.Exists(file) ? BitmapFactory.DecodeFile(file) : null);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using global::Android.Content;

    // Pages are not shown as fragments here, so no page transition is set up.
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context) { }

        // Each push and pop shows its page through a fragment transaction, as AppCompat's renderer does.
        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                e.NewElement.Pushed += (sender, args) => SetupPageTransition(new global::Android.Support.V4.App.FragmentTransaction(), true);
                e.NewElement.Popped += (sender, args) => SetupPageTransition(new global::Android.Support.V4.App.FragmentTransaction(), false);
            }
        }

        protected virtual void SetupPageTransition(global::Android.Support.V4.App.FragmentTransaction transaction, bool isPush) { }
    }
}
