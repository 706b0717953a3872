// Stand-in for Xamarin.Forms.Platform.Android: the activity that hosts a Forms application, Forms.Init
// and the platform that makes a renderer for each shown element whose type has an [ExportRenderer],
// over a headless platform (nothing is drawn).
namespace Xamarin.Forms.Platform.Android
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Android.Content;
    using global::Android.OS;
    using Xamarin.Forms.Internals;

    public static class Forms
    {
        static MainThreadQueue mainThread;

        internal static Context Context { get; private set; }

        // As Android's Forms.Init: the platform services, the device, and the [ExportRenderer],
        // [ExportCell] and [Dependency] registrations of the loaded assemblies.
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (mainThread == null)
            {
                mainThread = new MainThreadQueue();
                System.Threading.SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext(mainThread));
            }
            Device.PlatformServices = new HeadlessPlatformServices(mainThread);
            Device.Info = new HeadlessDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
        }

        // The host's main loop: runs the work posted to the main thread so far (BeginInvokeOnMainThread,
        // await continuations, due timers, ticker frames). Call it on the thread that called Init.
        public static int RunPending() => mainThread?.RunPending() ?? 0;

        // Runs posted work as it comes, for the given time (e.g. a host's "wait SECONDS").
        public static void Pump(TimeSpan duration) => mainThread?.Pump(duration);
    }

    // Keeps a renderer for every shown element (the main page and the modal pages, with everything
    // under them) whose type has a registered renderer, and sends pages Appearing and Disappearing
    // as they are attached and detached, as Android's platform does.
    public class Platform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        readonly Context context;
        readonly Application application;
        readonly HashSet<VisualElement> rendered = new HashSet<VisualElement>();
        List<Page> appeared = new List<Page>();

        internal Platform(Context context, Application application)
        {
            this.context = context;
            this.application = application;
            // As Android's fragment transactions and view attachment, renderers come on the main
            // thread's next turn, after the work the new page has already posted there.
            application.DescendantAdded += (s, e) => Device.BeginInvokeOnMainThread(() =>
            {
                if (e.Element is VisualElement v && IsShown(v))
                {
                    Show(v);
                    if (v is Page)
                        LayoutRoots();
                }
                if (e.Element is Page)
                    SendAppearing();
            });
            application.DescendantRemoved += (s, e) =>
            {
                if (e.Element is VisualElement v)
                    Remove(v);
                if (e.Element is Page)
                    Device.BeginInvokeOnMainThread(SendAppearing);
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                Popup.Show("alert: " + alert.Title + ": " + alert.Message, new[] { alert.Accept, alert.Cancel }, choice => alert.SetResult(choice != null && choice != alert.Cancel)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
                Popup.Show("action sheet: " + sheet.Title, sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }), choice => sheet.SetResult(choice ?? sheet.Cancel)));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, prompt) =>
                Popup.Show("prompt: " + prompt.Title + ": " + prompt.Message, new[] { prompt.Accept, prompt.Cancel }, choice => prompt.SetResult(choice == prompt.Cancel ? null : choice)));
            application.ModalPushed += (s, e) => Refresh();
            application.ModalPopped += (s, e) => Refresh();
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Refresh(); };
            Refresh();
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        // The renderer Android would make for this element: only a registered ([ExportRenderer]) one.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            return type == null ? null : (IVisualElementRenderer)Activator.CreateInstance(type, context);
        }

        IEnumerable<Page> Roots() => new[] { application.MainPage }.Concat(application.NavigationProxy.ModalStack).Where(p => p != null);

        bool IsShown(Element element)
        {
            while (element.Parent != null && !(element.Parent is Application))
                element = element.Parent;
            return Roots().Contains(element);
        }

        void Refresh()
        {
            var shown = new List<VisualElement>();
            foreach (var root in Roots())
                shown.AddRange(new Element[] { root }.Concat(root.Descendants()).OfType<VisualElement>());
            foreach (var gone in rendered.Except(shown).ToList())
                Remove(gone);
            foreach (var element in shown)
                Show(element);
            LayoutRoots();
            // The window attaches the new views on the main thread's next turn (at start, after OnResume).
            Device.BeginInvokeOnMainThread(SendAppearing);
        }

        // As the page renderers are attached to the window and detached: the pages on screen are the top
        // modal page, else the main page, with a menu's flyout and detail and the current page of a
        // navigation page. Disappearing goes to each page that left the screen, then Appearing to each new one.
        void SendAppearing()
        {
            var shown = new List<Page>();
            void Add(Page page)
            {
                if (page == null)
                    return;
                shown.Add(page);
                if (page is FlyoutPage flyout)
                {
                    Add(flyout.Flyout);
                    Add(flyout.Detail);
                }
                else if (page is IPageContainer<Page> container)
                    Add(container.CurrentPage);
            }
            Add(application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage);
            var gone = appeared.Except(shown).Reverse().ToList();
            var added = shown.Except(appeared).ToList();
            appeared = shown;
            foreach (var page in gone)
                ((IPageController)page).SendDisappearing();
            foreach (var page in added)
                ((IPageController)page).SendAppearing();
        }

        // As Android lays out the window: the shown pages fill the screen (in Forms' units), and each
        // renderer takes its element's size in pixels whenever that changes.
        void LayoutRoots()
        {
            var metrics = context.Resources.DisplayMetrics;
            var screen = new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            foreach (var root in Roots())
            {
                foreach (var flyout in new Element[] { root }.Concat(root.Descendants()).OfType<IFlyoutPageController>())
                    flyout.FlyoutBounds = flyout.DetailBounds = screen;
                root.Layout(screen);
                // The pages of a navigation page fill it, as its Android fragments do.
                foreach (var navigation in new Element[] { root }.Concat(root.Descendants()).OfType<NavigationPage>())
                    foreach (var page in navigation.Navigation.NavigationStack)
                        page.Layout(new Rectangle(0, 0, navigation.Width, navigation.Height));
            }
        }

        void LayoutRenderer(object sender, EventArgs e)
        {
            var element = (VisualElement)sender;
            var density = context.Resources.DisplayMetrics.Density;
            GetRenderer(element)?.View.Layout(0, 0, (int)Math.Round(element.Width * density), (int)Math.Round(element.Height * density));
        }

        void Show(VisualElement element)
        {
            // Android gives every shown element a renderer (Forms' own for its views), which enables it.
            element.IsPlatformEnabled = true;
            if (rendered.Contains(element) || GetRenderer(element) != null)
                return;
            var renderer = CreateRendererWithContext(element, context);
            if (renderer == null)
                return;
            rendered.Add(element);
            SetRenderer(element, renderer);
            renderer.SetElement(element);
            element.SizeChanged += LayoutRenderer;
            if (element.Width > 0 && element.Height > 0)
                LayoutRenderer(element, EventArgs.Empty);
        }

        void Remove(VisualElement element)
        {
            if (!rendered.Remove(element))
                return;
            element.SizeChanged -= LayoutRenderer;
            GetRenderer(element)?.Dispose();
            element.ClearValue(RendererProperty);
        }
    }

    // An alert, action sheet or prompt on screen, as Android's dialog shows it, until the user answers.
    public sealed class Popup
    {
        static readonly List<Popup> showing = new List<Popup>();
        readonly Action<string> answer;

        Popup(string text, IEnumerable<string> options, Action<string> answer)
        {
            Text = text;
            Options = options.Where(it => it != null).ToList();
            this.answer = answer;
        }

        // The popups on screen, oldest first.
        public static IReadOnlyList<Popup> Showing { get { lock (showing) return showing.ToList(); } }

        public string Text { get; }

        public IReadOnlyList<string> Options { get; }

        internal static void Show(string text, IEnumerable<string> options, Action<string> answer)
        {
            var popup = new Popup(text, options, answer);
            lock (showing) showing.Add(popup);
            Console.WriteLine(text + " [" + string.Join(" | ", popup.Options) + "]");
        }

        // The button the user presses (null: dismissed), or for a prompt the text typed.
        public void Answer(string choice)
        {
            lock (showing) showing.Remove(this);
            answer(choice);
        }
    }

    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Application application;
        bool started;
        bool sleeping;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            new Platform(this, application);
        }

        // The back button goes to the shown page first; if nothing there takes it, Android's back runs.
        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started && application != null)
            {
                started = true;
                application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (sleeping)
            {
                sleeping = false;
                application.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            Sleep();
        }

        protected override void OnStop()
        {
            base.OnStop();
            Sleep();
        }

        void Sleep()
        {
            if (started && !sleeping)
            {
                sleeping = true;
                application.SendSleep();
            }
        }
    }
}
