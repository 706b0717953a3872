/*
 * Sets up the problems page: four lists get item templates built in code, and when the board has
 * more than one holdset, a grid of toggle buttons is filled, one per holdset. Each button starts
 * selected unless the saved filter state excludes its holdset. Clicks flip its selection and run
 * the bound FilterHoldsetCommand with the holdset as parameter.
 */
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class Problems : MoonView
    {
        public Problems()
        {
            InitializeComponent();

            // The list rows are built in code (Problems.2).
            LstVwProblems.ItemTemplate = CreateProblemsTemplate();
            LstVwRecentProblems.ItemTemplate = CreateRecentProblemsTemplate();
            LstVwMyProblems.ItemTemplate = CreateMyProblemsTemplate();
            LstVwSetters.ItemTemplate = CreateSettersTemplate();

            // With a null holdset list or only one holdset, the whole filter area stays hidden.
            if (App.MyMoonboard.Holdsets.IsNotNull() && App.MyMoonboard.Holdsets.Count > 1)
            {
                GrdHoldsetsWrap.IsVisible = true;
                InitializeHoldsetFilters();
            }
            else
            {
                GrdHoldsetsWrap.IsVisible = false;
            }
        }

        public void InitializeHoldsetFilters()
        {
            // Clearing first means another call rebuilds the buttons instead of adding a second
            // copy.
            GrdHoldsets.Children.Clear();

            var column = 0;
            var row = 0;

            var filterState = App.Locator.Moonboard.DataSource.LoadFilterState();
            App.MyMoonboard.Holdsets.ForEach(it =>
            {
                var btn = GetButton(it.Description, it);
                // Button raises Clicked as well as running its bound Command, so this handler
                // flips the look while the command applies the filter.
                btn.Clicked += (sender, e) =>
                {
                    var button = sender as MoonButton;
                    if (button.IsNotNull())
                    {
                        button.IsSelected = !button.IsSelected;
                    }
                };
                AddToUI(btn, row, column);

                // GetButton creates every button selected, so only holdsets listed as excluded
                // start deselected here.
                if (filterState.ExcludedHoldsets.IsNotNull() && filterState.ExcludedHoldsets.Contains(it.Id))
                {
                    btn.IsSelected = false;
                }

                if (!it.Color.IsEmpty())
                {
                    // The colour dot shares the button's grid cell and sits in its top-left
                    // corner.
                    RGBPixelView rgb = new RGBPixelView
                    {
                        WidthRequest = 10,
                        HeightRequest = 10,
                        FillColor = Color.FromHex(it.Color),
                        Hollow = false,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Margin = new Thickness(5, 5, 0, 0)
                    };
                    AddToUI(rgb, row, column);
                }

                // Trace: the first three holdsets fill row 0 in columns 0, 1 and 2, and the fourth
                // goes to row 2, column 0.
                if (++column > 2)
                {
                    row = 2;
                    column = 0;
                }
            });
        }

        void AddToUI(View view, int row, int column)
        {
            GrdHoldsets.Children.Add(view);
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
        }

        MoonButton GetButton(string text, HoldsetView view)
        {
            MoonButton button = new MoonButton
            {
                Text = text,
                FontSize = 12,
                BackgroundColor = AppSettings.MoonLightOrangeColor,
                SelectedColor = AppSettings.MoonOrangeColor,
                CommandParameter = view,
                IsSelected = true,
                HeightRequest = 50
            };

            // Both paths resolve against the page's BindingContext at run time.
            button.SetBinding(Button.CommandProperty, new Binding("FilterHoldsetCommand", BindingMode.OneWay));
            button.SetBinding(MoonButton.ShouldResetStateProperty, new Binding("ResetHoldsetButtons", BindingMode.OneWay));
            return button;
        }
    }
}
