/*
 * Builds the Xamarin.Forms data templates this page uses for list rows. The three try-count
 * templates share one builder and differ only in background colour, label format and text colour.
 * Each try row shows a flash icon beside a label bound to the item's Value. The two logbook
 * templates hand the whole bound item to a custom cell.
 */
using System;
using GalaSoft.MvvmLight.Command;
using IxdeTia.Helpers;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    public partial class UserProfile : MoonContentPage
    {
        #region Templates

        private DataTemplate CreateSecondTryTemplate()
        {
            // Green row with white text, so a Value of 5 reads "5: 2nd try".
            return CreateTryTemplate(Color.Green, "{0}: 2nd try", () => Color.White);
        }

        private DataTemplate CreateThirdTryTemplate()
        {
            return CreateTryTemplate(Color.Yellow, "{0}: 3rd try", () => GetColorResource("Moon.GreyColor"));
        }

        private DataTemplate CreateMoreThanThreeTriesTemplate()
        {
            return CreateTryTemplate(Color.Red, "{0}: More than 3 tries", () => GetColorResource("Moon.GreyColor"));
        }

        /// <summary>
        /// textColor is a delegate because it is invoked inside the template factory, so any
        /// resource lookup runs each time a row is created rather than once when the template is
        /// built.
        /// </summary>
        private DataTemplate CreateTryTemplate(Color background, string format, Func<Color> textColor)
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = background,
                    Padding = new Thickness(0)
                };

                layout.Children.Add(new Image
                {
                    Source = "flash.png",
                    Aspect = Aspect.AspectFit,
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                });

                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = textColor(),
                    FontSize = 10,
                    VerticalOptions = LayoutOptions.Center
                };
                // The format's {0} receives Value through the binding's StringFormat.
                label.SetBinding(Label.TextProperty, new Binding("Value", stringFormat: format));

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The label sits inside a Fill grid so it takes the row space left after the fixed
                // 25-unit icon.
                grid.Children.Add(label);

                layout.Children.Add(grid);
                return layout;
            });
        }

        private DataTemplate CreateLogbookHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new MoonLogbookHeaderViewCell();
                // Binding "." passes the entire binding context, not one property, to the cell.
                cell.SetBinding(MoonLogbookHeaderViewCell.LogbookProperty, new Binding("."));
                return cell;
            });
        }

        private DataTemplate CreateLogbookEntryTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new MoonLogbookEntryViewCell();
                cell.SetBinding(MoonLogbookEntryViewCell.LogbookEntryProperty, new Binding("."));
                return cell;
            });
        }

        private Color GetColorResource(string key)
        {
            // Page resources win over application resources. A key missing from both makes the
            // indexer below throw, and a non-Color value fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;

            return (Color)Application.Current.Resources[key];
        }

        #endregion
    }
}
