/*
 * Builds two list templates for the logbook page: a red horizontal row with a flash icon and a
 * small grey label, and a MoonLogbookEntryViewCell per item with a REMOVE context action. Each
 * template's factory runs once per created row, so every row gets its own views and bindings.
 */
using IxdeTia.UI;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class Logbook
    {
        #region Design
        DataTemplate LoadDataTemplate()
        {
            var dataTemplate = new DataTemplate(() =>
            {
                StackLayout outerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Red,
                    Padding = new Thickness(0)
                };

                #region Flash
                Image flash = new Image() { Source = "flash.png" };
                flash.Aspect = Aspect.AspectFit;
                flash.WidthRequest = 25;
                flash.HeightRequest = 25;
                flash.HorizontalOptions = LayoutOptions.Center;
                flash.VerticalOptions = LayoutOptions.Center;
                outerLayout.Children.Add(flash);
                #endregion

                #region Footer Text
                Grid grdFooter = new Grid()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };

                Label lblFooter = new Label
                {
                    FontSize = 10,
                    VerticalOptions = LayoutOptions.Center
                };
                // Label text comes from the item's Value property; for example, a Value of 5 shows
                // "5: More than 3 tries".
                lblFooter.SetBinding(Label.TextProperty, new Binding("Value", stringFormat: "{0}: More than 3 tries"));
                lblFooter.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                // The resource is looked up each time a row is built, so the Moon.GreyColor key
                // must be in the application resources by then.
                lblFooter.TextColor = (Color)Application.Current.Resources["Moon.GreyColor"];
                #endregion

                grdFooter.Children.Add(lblFooter);
                outerLayout.Children.Add(grdFooter);

                return outerLayout;
            });

            return dataTemplate;
        }

        DataTemplate LoadLogbookEntryDataTemplate()
        {
            var dataTemplate = new DataTemplate(() =>
            {
                MoonLogbookEntryViewCell entryCell = new MoonLogbookEntryViewCell();
                // The "." path binds the whole list item, not one of its properties, to the cell's
                // entry.
                entryCell.SetBinding(MoonLogbookEntryViewCell.LogbookEntryProperty, new Binding("."));

                MenuItem removeItem = new MenuItem
                {
                    Text = "REMOVE",
                    IsDestructive = true
                };
                removeItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteItemFromLogbookCommand"));
                // The menu item's context is rebound to the context of LstVwLogbookEntries, so the
                // command path above resolves on that page-level object rather than on the row's
                // item.
                removeItem.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: LstVwLogbookEntries));
                // The parameter is the row's own item, which tells the command which entry to
                // delete.
                removeItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: entryCell));
                entryCell.ContextActions.Add(removeItem);

                return entryCell;
            });

            return dataTemplate;
        }
        #endregion
    }
}
