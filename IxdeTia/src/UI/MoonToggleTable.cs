/*
 * Grid that lists items as rows. Each row has a colour swatch, a label and a round toggle button.
 * The label shows the item property named by BindTo, found by reflection. The swatch binds to the
 * item's Color and the button to its Selected, so toggling writes back to the item. The rows are
 * rebuilt whenever ItemsSource changes.
 */
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;
using IxdeTia.Extensions;
using System.Windows.Input;
using System.Collections.Generic;
using System.Reflection;

namespace IxdeTia.UI
{
    public class MoonToggleTable : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(MoonToggleTable), null, BindingMode.OneWay,
                                                                                              null, OnItemsSourceChanged);
        public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(MoonToggleTable), null, BindingMode.OneWay);
        /// <summary>
        /// Name of the item property shown in each row's label, matched without regard to case.
        /// Changing it does not rebuild the rows, so set it before ItemsSource.
        /// </summary>
        public static BindableProperty BindToProperty = BindableProperty.Create("BindTo", typeof(string), typeof(MoonToggleTable), null, BindingMode.OneWay);

        public string BindTo
        {
            get { return (string)GetValue(BindToProperty); }
            set { SetValue(BindToProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// The value is cast to IList, so ItemsSource must support Count and indexing as well as
        /// enumeration.
        /// </summary>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Rows are rebuilt only when the new source is non-null and BindTo is set. Otherwise every
        /// row is removed, which leaves an empty table.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var table = bindable as MoonToggleTable;

            if (newValue.IsNotNull() && table.BindTo.IsNotEmpty())
            {
                table.Initialize();
                return;
            }

            table.Children.Clear();
            table.RowDefinitions.Clear();
        }

        /// <summary>
        /// Three columns: an auto-width swatch, a label that takes the remaining width, and an
        /// auto-width button.
        /// </summary>
        public MoonToggleTable()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;

            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        }

        private void Initialize()
        {
            try
            {
                Children.Clear();
                RowDefinitions.Clear();

                // Each item gets a 44-unit row even when it lacks the BindTo property. Such an
                // item leaves a blank row, and the row index stays equal to the item index.
                for (var i = 0; i < ItemsSource.Count; i++)
                {
                    RowDefinitions.Add(new RowDefinition { Height = 44 });

                    // Looks the property up on the item's runtime type, so with BindTo "name" an
                    // item with a Name property matches.
                    var property = ItemsSource[i].GetType().GetRuntimeProperties().FirstOrDefault(it => string.Equals(it.Name, BindTo, StringComparison.OrdinalIgnoreCase));

                    if (property.IsNotNull())
                    {
                        var pixelView = new RGBPixelView
                        {
                            HeightRequest = 40,
                            WidthRequest = 40,
                            VerticalOptions = LayoutOptions.Center,
                            FillColor = AppSettings.MoonLightGreyColor,
                            BindingContext = ItemsSource[i]
                        };

                        // The swatch starts light grey and then takes its colour from the item's
                        // Color property.
                        pixelView.SetBinding(RGBPixelView.FillColorProperty, new Binding("Color", BindingMode.OneWay));


                        var colorLabel = new Xamarin.Forms.Label
                        {
                            Text = property.GetValue(ItemsSource[i]).ToString(),
                            VerticalOptions = LayoutOptions.Center,
                            Style = Application.Current.Resources["Default.Label"] as Style,
                        };

                        var toggleButton = new MoonRoundButton
                        {
                            BindingContext = ItemsSource[i],
                            Style = (Style)Application.Current.Resources["Holdsetup.AddButton"],
                            BackgroundColor = AppSettings.MoonLightGreyColor,
                            Margin = 0,
                            SelectedColor = AppSettings.MoonOrangeColor,
                            Command = TapCommand,
                            VerticalOptions = LayoutOptions.Center,
                        };

                        // The button passes itself as the parameter, so TapCommandExecute can flip
                        // that button's own state.
                        toggleButton.CommandParameter = toggleButton;

                        // Two-way, so a toggle writes back to the item's Selected property and the
                        // item's value sets the starting state.
                        toggleButton.SetBinding(MoonRoundButton.IsSelectedProperty, new Binding("Selected", BindingMode.TwoWay));

                        // The icon is set once from the bound state here. After that only
                        // TapCommandExecute updates it.
                        toggleButton.ImageSource = toggleButton.IsSelected ? "minus.png" : "add.png";

                        Children.Add(pixelView);
                        Children.Add(colorLabel);
                        Children.Add(toggleButton);

                        SetColumn(pixelView, 0);
                        SetColumn(colorLabel, 1);
                        SetColumn(toggleButton, 2);

                        SetRow(pixelView, i);
                        SetRow(colorLabel, i);
                        SetRow(toggleButton, i);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private Command tapCommand;

        /// <summary>
        /// Built on first use and then shared by every toggle button in the table.
        /// </summary>
        public ICommand TapCommand
        {
            get
            {
                if (tapCommand.IsNull())
                {
                    tapCommand = new Command(TapCommandExecute);
                }

                return tapCommand;
            }
        }

        /// <summary>
        /// Flips the button's IsSelected, which the two-way binding pushes to the item, and then
        /// shows minus.png for selected or add.png for unselected.
        /// </summary>
        private void TapCommandExecute(object parameter)
        {
            (parameter as MoonRoundButton).IsSelected = !(parameter as MoonRoundButton).IsSelected;
            (parameter as MoonRoundButton).ImageSource = (parameter as MoonRoundButton).IsSelected ? "minus.png" : "add.png";
        }
    }
}
