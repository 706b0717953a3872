/*
 * Builds the row templates for two list views on the logbook page. The first shows each item in a
 * header cell with a destructive "REMOVE" context action. The second shows each item as an orange
 * horizontal strip with an icon, a value and a problem count. Each method replaces the given
 * list's ItemTemplate, and the template builds new controls for every row.
 */
using IxdeTia.UI;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class Logbook : MoonContentPage
    {
        #region Layout
        private void InitalizeTemplate(ListView lstVwLogbook)
        {
            lstVwLogbook.ItemTemplate = new DataTemplate(() =>
            {
                MoonLogbookHeaderViewCell cell = new MoonLogbookHeaderViewCell() { StyleId = "logbookDateCell" };
                // The "." path hands the whole row item to the cell as its logbook.
                cell.SetBinding(MoonLogbookHeaderViewCell.LogbookProperty, new Binding("."));

                var editAction = new MenuItem() { Text = "REMOVE", IsDestructive = true };
                editAction.SetBinding(MenuItem.CommandProperty, new Binding("DeleteFromLogbookCommand"));
                // Moves the menu item's binding context to the list view's context, so
                // DeleteFromLogbookCommand is resolved there rather than on the row item.
                editAction.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: lstVwLogbook));
                // The cell's own context is the row item, so the command receives the entry to
                // remove.
                editAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: cell));

                cell.ContextActions.Add(editAction);

                return cell;
            });
        }

        private void InitalizeTemplateEntires(ListView lstVwLogbookEntries)
        {
            lstVwLogbookEntries.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout layout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = (Color)Application.Current.Resources["Moon.OrangeColor"],
                    Padding = new Thickness(0),
                    Spacing = 5
                };

                Image img = new Image()
                {
                    Source = "flash.png",
                    Aspect = Aspect.AspectFit,
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };

                layout.Children.Add(img);

                StackLayout layoutText = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 1,
                };

                Label lblDate = new Label() { HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.White, FontSize = 10, VerticalOptions = LayoutOptions.Center };
                lblDate.SetBinding(Label.TextProperty, new Binding("Value"));
                layoutText.Children.Add(lblDate);

                Label lblProblems = new Label() { HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.White, FontSize = 10, VerticalOptions = LayoutOptions.Center };
                // A Name of "3" renders as ": 3 problems" just after the Value label.
                lblProblems.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: ": {0} problems"));
                layoutText.Children.Add(lblProblems);

                layout.Children.Add(layoutText);

                return new ViewCell { View = layout };
            });
        }
        #endregion
    }
}
