// Stand-in for Android's part in running the app: starts MainActivity as Android does and acts on the
// shown page as a finger would, through the calls Android's platform makes (a native click, text typed
// into the focused native field, clicks and long presses on the rows a native list's adapter made, a
// date set on the date dialog, touches on the board's draw view and the range slider's knobs).
namespace IxdeTia.Host
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Android.OS;
    using Android.Views;
    using IxdeTia.Drawing;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using FormsView = Xamarin.Forms.View;

    public class Host
    {
        public Host(string dataFolder)
        {
            // The app keeps its database and files in its personal folder, as on a device; .NET gives
            // that folder as $HOME/Documents when it exists.
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(dataFolder));
        }

        public MainActivity Activity { get; private set; }

        public bool Finished { get; private set; }

        // As Android starts the launcher activity (the Android head has no Application class). Call on the main thread.
        public void Start()
        {
            Activity = new MainActivity();
            Activity.PerformCreate(new Bundle());
            Activity.PerformStart();
            Activity.PerformResume();
            Forms.RunPending();
        }

        // Runs one typed command on the main thread and says what it did, or why it could not.
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var argument = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                var result = words[0] switch
                {
                    "show" => Show(),
                    "tap" => Tap(argument),
                    "type" => Type(argument),
                    "pick" => Pick(argument),
                    "toggle" => Toggle(argument),
                    "row" => Row(argument),
                    "hold" => Hold(argument),
                    "slide" => Slide(argument),
                    "board" => Board(argument),
                    "swipe" => Swipe(argument),
                    "menu" => Menu(),
                    "back" => Back(),
                    "answer" => Answer(argument),
                    "wait" => Wait(argument),
                    "notify" => Notify(argument),
                    "script" => Script(argument),
                    "quit" => Quit(),
                    "" => "",
                    _ => "unknown command: " + words[0]
                };
                Forms.Pump(TimeSpan.FromMilliseconds(300));
                return result;
            }
            catch (Exception e)
            {
                return "failed: " + e;
            }
        }

        // The page on screen: the top modal page, else the main page, down through menus and navigation.
        public static Page ShownPage()
        {
            var main = Application.Current.MainPage;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case TabbedPage tabs:
                        page = tabs.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        static IEnumerable<VisualElement> Visible(Element root)
        {
            foreach (var child in ((IElementController)root).LogicalChildren.OfType<VisualElement>())
            {
                if (!child.IsVisible)
                    continue;
                yield return child;
                foreach (var inner in Visible(child))
                    yield return inner;
            }
        }

        // A menu button shows its text in a label of its own (CustomText), or only its icon (ItemType).
        static string Text(VisualElement element) => element switch
        {
            Button button when string.IsNullOrEmpty(button.Text) => button.GetType().GetProperty("CustomText")?.GetValue(button) as string is string text && text.Length > 0
                ? text : button.GetType().GetProperty("ItemType")?.GetValue(button)?.ToString() ?? (button.ImageSource as FileImageSource)?.File,
            Button button => button.Text,
            Label label => label.FormattedText?.ToString() ?? label.Text,
            Entry entry => entry.Text,
            Editor editor => editor.Text,
            _ => null
        };

        string Show()
        {
            var page = ShownPage();
            var output = new StringBuilder($"page {page.GetType().Name} \"{page.Title}\"");
            int pickers = 0, entries = 0, dates = 0, sliders = 0, switches = 0;
            foreach (var element in Visible(page))
            {
                var name = element.StyleId == null ? "" : " " + element.StyleId;
                var line = element switch
                {
                    Button button => $"button{name} \"{Text(button)}\"",
                    ImageButton _ => $"image button{name}",
                    Label label when !string.IsNullOrEmpty(Text(label)) => $"label{name} \"{Text(label)}\"" + string.Concat(TappableSpans(label).Select(it => $" (tap \"{it.Text.Trim()}\")")),
                    Entry entry => $"entry #{++entries}{name} \"{entry.Text}\" (placeholder \"{entry.Placeholder}\")",
                    Editor editor => $"editor{name} \"{editor.Text}\"",
                    Picker picker => $"picker #{++pickers}{name} \"{picker.Title}\": {picker.SelectedIndex} of [{string.Join(", ", PickerTexts(picker))}]",
                    DatePicker date => $"date #{++dates}{name} {date.Date:yyyy-MM-dd}",
                    UI.MoonRangeSlider slider => $"range slider #{++sliders}{name} {slider.LeftValue}..{slider.RightValue} of [{string.Join(", ", slider.Values ?? new List<string>())}]",
                    WebView web => $"web view{name} {(web.Source as UrlWebViewSource)?.Url}",
                    Switch toggle => $"switch #{++switches}{name} {(toggle.IsToggled ? "on" : "off")}",
                    CheckBox box => $"checkbox{name} {(box.IsChecked ? "on" : "off")}",
                    ListView list => $"list{name}: {Rows(list).Count} rows" + string.Concat(Rows(list).Select((row, i) => $"\n    [{i}] {Describe(row)}")),
                    UI.MoonboardView board => $"board{name}: {OnHolds(board)}",
                    FormsView view when view.StyleId != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() => $"tappable{name}",
                    _ => null
                };
                if (line != null)
                    output.Append("\n  ").Append(line);
            }
            foreach (var popup in Popup.Showing)
                output.Append("\n  showing ").Append(popup.Text).Append(" [").Append(string.Join(" | ", popup.Options)).Append(']');
            if (ContextMenu.Shown is ContextMenu menu)
                output.Append("\n  showing ").Append(MenuText(menu));
            return output.ToString();
        }

        static List<string> PickerTexts(Picker picker) => picker.Items.Count > 0 || picker.ItemsSource == null
            ? picker.Items.ToList()
            : picker.ItemsSource.Cast<object>().Select(Describe).ToList();

        static string MenuText(ContextMenu menu) => $"context menu{(string.IsNullOrEmpty(menu.HeaderTitle) ? "" : " " + menu.HeaderTitle)} [{string.Join(" | ", menu.Items.Select(it => it.Title))}]";

        // The list's rows as Android's list has them: in a grouped list, each group, then its items (in
        // an expandable list, only an open group's). Android draws each group header first, and an
        // adapter may open its group then.
        static List<object> Rows(ListView list)
        {
            var expandable = Native(list) as global::Android.Widget.ExpandableListView;
            var adapter = expandable?.ExpandableListAdapter;
            for (int g = 0; g < (adapter?.GroupCount ?? 0); g++)
                adapter.GetGroupView(g, expandable.IsGroupExpanded(g), null, expandable);
            return list.ItemsSource?.Cast<object>().SelectMany((it, g) => list.IsGroupingEnabled && it is IEnumerable group
                ? new[] { it }.Concat(expandable == null || expandable.IsGroupExpanded(g) ? group.Cast<object>() : new object[0]) : new[] { it }).ToList() ?? new List<object>();
        }

        static string Describe(object item)
        {
            if (item is string text)
                return text;
            var parts = new[] { "GroupName", "DateClimbedAsString", "Name", "Title", "Description", "Text", "Nickname", "Grade", "Setby", "SetBy" }
                .Select(it => item.GetType().GetProperty(it)?.GetValue(item)?.ToString())
                .Where(it => !string.IsNullOrEmpty(it));
            var described = string.Join(" · ", parts);
            return described.Length > 0 ? described : item.ToString();
        }

        static string OnHolds(UI.MoonboardView board)
        {
            var system = board.MoonboardSystem;
            var on = system?.Locations?.Where(it => it.Led.SwitchedOn).Select(it => it.Name + "(" + it.Type + ")");
            return on == null ? "no holds" : "holds on: " + string.Join(" ", on);
        }

        // A name (x:Name), the visible text of an element on the shown page, or #N: the Nth of its kind.
        static T Find<T>(string nameOrText) where T : VisualElement
        {
            var shown = Visible(ShownPage()).OfType<T>().ToList();
            if (nameOrText.StartsWith("#") && int.TryParse(nameOrText.Substring(1), out var nth) && nth >= 1 && nth <= shown.Count)
                return shown[nth - 1];
            return shown.FirstOrDefault(it => it.StyleId == nameOrText)
                ?? shown.OrderBy(it => it is Button ? 0 : TakesTaps(it) ? 1 : 2).FirstOrDefault(it => string.Equals(Text(it)?.Trim(), nameOrText, StringComparison.OrdinalIgnoreCase)
                    || TappableSpans(it).Any(span => string.Equals(span.Text?.Trim(), nameOrText, StringComparison.OrdinalIgnoreCase)))
                ?? throw new InvalidOperationException($"no {typeof(T).Name} \"{nameOrText}\" on {ShownPage().GetType().Name}");
        }

        static bool TakesTaps(Element element) => element is ImageButton || element is FormsView view && (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || TakesTaps(view.Parent));

        static IEnumerable<Span> TappableSpans(Element element) =>
            (element as Label)?.FormattedText?.Spans.Where(it => it.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? new Span[0];

        static global::Android.Views.View Native(VisualElement element) =>
            (Platform.GetRenderer(element) as IVisualElementRenderer)?.View is ViewGroup renderer && renderer.ChildCount > 0 ? renderer.GetChildAt(0) : null;

        string Tap(string target)
        {
            var element = Find<VisualElement>(target);
            var native = Native(element);
            if (native != null && native.PerformClick())
                return "tapped " + target;
            switch (element)
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return "tapped " + target;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return "tapped " + target;
            }
            // As Forms' tap handling: the span under the finger takes the tap, sent from its label.
            var span = TappableSpans(element).FirstOrDefault(it => string.Equals(it.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase));
            if (span != null)
            {
                foreach (var spanTap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                    spanTap.SendTapped((FormsView)element);
                return "tapped " + target;
            }
            for (Element at = element; at is FormsView view; at = at.Parent)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(view);
                    return "tapped " + target;
                }
            }
            return target + " does not take taps";
        }

        string Type(string argument)
        {
            var parts = argument.Split(' ', 2);
            var text = parts.Length > 1 ? parts[1] : "";
            var element = Find<InputView>(parts[0]);
            var field = Native(element) as global::Android.Widget.TextView;
            // The finger on the field gives it the focus, then the keys type the text.
            field?.RequestFocus();
            if (field != null)
                field.Text = text;
            else
                element.SetValue(element is Entry ? Entry.TextProperty : Editor.TextProperty, text);
            // The keyboard's done key: the field gives up the focus, then the entry is completed.
            field?.ClearFocus();
            (element as IEntryController)?.SendCompleted();
            (element as IEditorController)?.SendCompleted();
            return $"typed \"{text}\" into {parts[0]}";
        }

        string Pick(string argument)
        {
            var parts = argument.Split(' ', 2);
            var choice = parts.Length > 1 ? parts[1] : "";
            if (DateTime.TryParseExact(choice, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return PickDate(Find<DatePicker>(parts[0]), parts[0], date);
            var picker = Find<Picker>(parts[0]);
            var index = int.TryParse(choice, out var number) ? number : PickerTexts(picker).FindIndex(it => string.Equals(it, choice, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= PickerTexts(picker).Count)
                return $"{parts[0]} has no choice \"{choice}\"";
            picker.SelectedIndex = index;
            return $"picked {PickerTexts(picker)[index]} in {parts[0]}";
        }

        // A tap on the date field opens its dialog; the date is set there.
        static string PickDate(DatePicker picker, string name, DateTime date)
        {
            Native(picker)?.PerformClick();
            var dialog = global::Android.App.Dialog.Showing.OfType<global::Android.App.DatePickerDialog>().LastOrDefault();
            if (dialog == null)
                return name + " opens no date dialog";
            dialog.PerformDateSet(date);
            return $"picked {picker.Date:yyyy-MM-dd} in {name}";
        }

        // Drags each knob of the range slider to its step (a step's index or its label), as a finger does.
        string Slide(string argument)
        {
            var parts = argument.Split(' ');
            var element = Find<UI.MoonRangeSlider>(parts[0]);
            if (!(Native(element) is IxdeTia.Widgets.RangeSlider slider) || parts.Length < 3)
                return "slide NAME LOW HIGH on a shown range slider";
            var steps = new[] { parts[1], parts[2] }.Select(it => int.TryParse(it, out var n) ? n : slider.Values.FindIndex(v => string.Equals(v, it, StringComparison.OrdinalIgnoreCase))).ToArray();
            if (steps.Any(it => it < 0 || it >= slider.Values.Count) || steps[0] > steps[1])
                return $"{parts[0]} has no range {parts[1]}..{parts[2]}";
            // The knobs are the slider's image buttons (left, then right); the knob moving outwards goes first.
            var knobs = Enumerable.Range(0, slider.ChildCount).Select(slider.GetChildAt).OfType<IxdeTia.Widgets.RangeSliderButton>().OrderBy(it => it.GetX()).ToArray();
            var order = steps[0] > slider.RightValue ? new[] { 1, 0 } : new[] { 0, 1 };
            var segment = (slider.Width - 10) / slider.Values.Count;
            foreach (var i in order)
            {
                float x = knobs[i].GetX() + knobs[i].Width / 2f, y = knobs[i].GetY() + knobs[i].Height / 2f;
                // A finger dragging on a device makes Android report a run of Move events along
                // its path. Here a single Move jumps straight to the target step's x (step times
                // segment width plus 5), and Up follows at the same point.
                slider.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                slider.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Move, steps[i] * segment + 5, y, 0));
                slider.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, steps[i] * segment + 5, y, 0));
            }
            return $"slid {parts[0]} to {element.Values[(int)element.LeftValue]}..{element.Values[(int)element.RightValue]}";
        }

        string Toggle(string name)
        {
            var element = name.StartsWith("#") ? Find<Switch>(name) : Find<VisualElement>(name);
            switch (element)
            {
                case Switch toggle:
                    // The Forms switch is flipped directly, without going through the native
                    // switch a finger would press. A handler that listens only on the native view
                    // does not see this change.
                    toggle.IsToggled = !toggle.IsToggled;
                    return $"{name} {(toggle.IsToggled ? "on" : "off")}";
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    return $"{name} {(box.IsChecked ? "on" : "off")}";
            }
            return name + " is not a switch";
        }

        // "row LIST INDEX" taps the row the list's adapter made; "row LIST INDEX #N" the Nth button in it.
        string Row(string argument)
        {
            var parts = argument.Split(' ');
            var button = parts.Length > 2 && parts[2].StartsWith("#") ? int.Parse(parts[2].Substring(1), CultureInfo.InvariantCulture) : 0;
            var (list, index, rows) = ListRow(parts);
            if (index < 0 || index >= rows.Count)
                return $"no row {index}";
            var said = $" row {index}: {Describe(rows[index])}";
            if (!(Native(list) is global::Android.Widget.ListView native))
            {
                if (button > 0)
                    return TapInRow(CellAt(list, index), button) + " in" + said;
                list.NotifyRowTapped(index, CellAt(list, index));
                return said.Trim();
            }
            var row = native.ShowRow(index);
            if (button > 0)
            {
                // The row's buttons as the adapter made them; a row drawn by Forms has them in its cell.
                var buttons = Buttons(row).ToList();
                if (buttons.Count == 0)
                    return TapInRow(CellAt(list, index), button) + " in" + said;
                if (button > buttons.Count)
                    return $"no button #{button} (of {buttons.Count}) in" + said;
                var tapped = buttons[button - 1];
                var id = tapped.Id == -1 ? "" : " " + tapped.Context.Resources.GetResourceEntryName(tapped.Id);
                return (tapped.PerformClick() ? $"tapped button #{button}{id}" : $"button #{button}{id} takes no click") + " in" + said;
            }
            // A row that takes clicks itself gets the tap; else the list reports an item click.
            if (!row.PerformClick())
                native.PerformItemClick(row, index, index);
            return said.Trim();
        }

        // A long press on the row the list's adapter made: the row's own long click, else the list's
        // (its item long click, then its context menu). Choose from a menu with "answer".
        string Hold(string argument)
        {
            var (list, index, rows) = ListRow(argument.Split(' '));
            if (index < 0 || index >= rows.Count)
                return $"no row {index}";
            if (!(Native(list) is global::Android.Widget.ListView native))
                return "no native list to press on";
            var held = native.ShowRow(index).PerformLongClick();
            return $"held row {index}: {Describe(rows[index])}" + (ContextMenu.Shown is ContextMenu menu ? "\n" + MenuText(menu) : held ? "" : " (nothing took it)");
        }

        static (ListView, int, List<object>) ListRow(string[] parts)
        {
            var list = parts.Length > 1 ? Find<ListView>(parts[0]) : Visible(ShownPage()).OfType<ListView>().First();
            return (list, int.Parse(parts[parts.Length > 1 ? 1 : 0], CultureInfo.InvariantCulture), Rows(list));
        }

        // The cell of a Forms-drawn row: in a grouped list, each group's header cell, then its cells.
        static Cell CellAt(ListView list, int index)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return list.IsGroupingEnabled
                ? Enumerable.Range(0, templated.Count).Select(templated.GetGroup).SelectMany(group => new[] { group.HeaderContent }.Concat(group)).ElementAt(index)
                : templated[index];
        }

        static IEnumerable<global::Android.Views.View> Buttons(global::Android.Views.View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            if (view is global::Android.Widget.Button || view is global::Android.Widget.ImageButton)
                yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var inner in Buttons(group.GetChildAt(i)))
                        yield return inner;
        }

        // A button in a Forms-drawn row does what its renderer does on a click: it runs its command.
        static string TapInRow(Cell cell, int button)
        {
            var view = (cell as ViewCell)?.View;
            var commanded = new Element[] { view }.Concat(view?.Descendants() ?? new Element[0])
                .Where(it => it?.GetType().GetProperty("Command")?.GetValue(it) is System.Windows.Input.ICommand).ToList();
            if (button > commanded.Count)
                return "no button #" + button;
            var element = commanded[button - 1];
            var command = (System.Windows.Input.ICommand)element.GetType().GetProperty("Command").GetValue(element);
            command.Execute(element.GetType().GetProperty("CommandParameter")?.GetValue(element));
            return "tapped button #" + button;
        }

        static MoonboardDrawView DrawView() =>
            Native(Visible(ShownPage()).OfType<UI.MoonboardView>().FirstOrDefault() ?? throw new InvalidOperationException("no board on this page")) as MoonboardDrawView;

        static void Touch(global::Android.Views.View view, float x1, float y1, float x2, float y2)
        {
            // On a device, a finger that travels between touching down and lifting off makes
            // Android report Move events in between. Here only Down and Up are sent, stamped 0 and
            // 100 ms, so a swipe reaches the view as a jump from its start point to its end point.
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x1, y1, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, x2, y2, 0));
        }

        string Board(string hold)
        {
            var view = DrawView();
            var location = view.MoonboardSystem.Locations?.FirstOrDefault(it => string.Equals(it.Name, hold, StringComparison.OrdinalIgnoreCase));
            if (location == null)
                return "no hold " + hold + " on the board";
            // Where the view draws the hold: the picture sits at the image matrix's translation, inside the padding.
            var matrix = new float[9];
            view.ImageMatrix.GetValues(matrix);
            float x = location.X + matrix[global::Android.Graphics.Matrix.MtransX] + view.PaddingLeft, y = location.Y + matrix[global::Android.Graphics.Matrix.MtransY] + view.PaddingTop;
            Touch(view, x, y, x, y);
            return $"touched {location.Name}: {(location.Led.SwitchedOn ? "on" : "off")} {location.Type}";
        }

        string Swipe(string direction)
        {
            var view = DrawView();
            float w = view.Width, h = view.Height;
            var (x1, y1, x2, y2) = direction switch
            {
                "left" => (0.8f * w, 0.5f * h, 0.2f * w, 0.5f * h),
                "right" => (0.2f * w, 0.5f * h, 0.8f * w, 0.5f * h),
                "up" => (0.5f * w, 0.8f * h, 0.5f * w, 0.2f * h),
                "down" => (0.5f * w, 0.2f * h, 0.5f * w, 0.8f * h),
                _ => throw new ArgumentException("swipe left|right|up|down")
            };
            Touch(view, x1, y1, x2, y2);
            return "swiped " + direction;
        }

        string Menu()
        {
            var flyout = Application.Current.MainPage as FlyoutPage ?? throw new InvalidOperationException("no side menu");
            flyout.IsPresented = true;
            return "menu open";
        }

        string Back()
        {
            Activity.OnBackPressed();
            if (!Activity.IsFinishing)
                return "back";
            Quit();
            return "back: the app closed";
        }

        // Answers what is on screen, oldest first: a context menu (an item by its title), an alert or action sheet, an Android dialog, a
        // permission request (accept grants it), a snackbar's action.
        string Answer(string choice)
        {
            if (ContextMenu.Shown is ContextMenu menu)
            {
                var item = choice == "accept" ? menu.Items.FirstOrDefault() : menu.Items.FirstOrDefault(it => string.Equals(it.Title, choice, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                {
                    menu.Cancel();
                    return "closed the context menu";
                }
                item.Invoke();
                return $"chose \"{item.Title}\"";
            }
            var popup = Popup.Showing.FirstOrDefault();
            if (popup != null)
            {
                var option = choice == "accept" ? popup.Options.FirstOrDefault()
                    : choice == "cancel" ? popup.Options.LastOrDefault()
                    : popup.Options.FirstOrDefault(it => string.Equals(it, choice, StringComparison.OrdinalIgnoreCase)) ?? choice;
                popup.Answer(option);
                return $"answered \"{option}\" to {popup.Text}";
            }
            var dialog = global::Android.App.Dialog.Showing.OfType<global::Android.App.AlertDialog>().FirstOrDefault();
            if (dialog != null)
            {
                // A choice that is a number clicks that item of the dialog's list. Any other text,
                // "accept" included, presses the negative button, so this path never presses a
                // positive or neutral button.
                if (int.TryParse(choice, out var item))
                    dialog.PerformItemClick(item);
                else
                    dialog.PerformButtonClick(global::Android.Content.DialogButtonType.Negative);
                return "answered the dialog: " + choice;
            }
            var request = Activity.PendingPermissionRequests.Keys.Cast<int?>().FirstOrDefault();
            if (request != null)
            {
                var permissions = string.Join(", ", Activity.PendingPermissionRequests[request.Value]);
                // Every permission in the request gets the same answer: granted unless the choice
                // is "cancel", refused if it is. A device's permission prompt can instead let each
                // permission be answered on its own.
                Activity.AnswerPermissionRequest(request.Value, choice != "cancel");
                return (choice != "cancel" ? "granted " : "refused ") + permissions;
            }
            var snackbar = global::Android.Support.Design.Widget.Snackbar.Shown;
            if (snackbar != null && choice != "cancel")
            {
                snackbar.PerformAction();
                return "pressed the snackbar's action";
            }
            return "nothing to answer";
        }

        string Wait(string seconds)
        {
            var time = TimeSpan.FromSeconds(double.Parse(seconds, CultureInfo.InvariantCulture));
            Forms.Pump(time);
            return $"waited {time.TotalSeconds} s";
        }

        // A tap on a push notification with this body.
        string Notify(string body)
        {
            Com.OneSignal.OneSignal.Current.OpenNotification(body);
            return "opened the notification: " + body;
        }

        // The shown page's script calls the app: invokeAction of the web view's jsBridge, with this data.
        string Script(string data)
        {
            var web = Native(Find<WebView>("#1")) as global::Android.Webkit.WebView;
            if (web == null || !web.JavascriptInterfaces.TryGetValue("jsBridge", out var bridge))
                return "no jsBridge on the shown web view";
            var method = bridge.GetType().GetMethods().FirstOrDefault(it => it.GetCustomAttributes(typeof(Java.Interop.ExportAttribute), false).Cast<Java.Interop.ExportAttribute>().Any(export => export.Name == "invokeAction"))
                ?? throw new InvalidOperationException("jsBridge has no invokeAction");
            // The exported method runs here on the calling main thread. Android calls a JavaScript
            // interface's methods on a background thread of the WebView, so code that posts back
            // to the main thread runs at once here.
            method.Invoke(bridge, new object[] { data });
            return $"jsBridge.invokeAction(\"{data}\")";
        }

        string Quit()
        {
            if (!Finished)
            {
                Finished = true;
                Activity.PerformPause();
                Activity.PerformStop();
                Activity.PerformDestroy();
            }
            return "quit";
        }
    }
}
