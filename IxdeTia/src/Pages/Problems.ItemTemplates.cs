/*
 * Builds the row templates for the page's list views: three problem lists share one cell factory,
 * which each list adjusts, and the setter list uses its own cell. Each problem cell is bound to
 * its row item and to its list's BindingContext, and receives, as plain strings, the names of the
 * commands it uses to remove items.
 */
using IxdeTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.UI;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.Convertors;

namespace IxdeTia.Pages
{
    public partial class Problems : MoonView
    {
        #region Item templates

        private DataTemplate CreateProblemsTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // cell.
            return new DataTemplate(() =>
                CreateProblemViewCell(LstVwProblems, "RemoveProblemCommand"));
        }

        private DataTemplate CreateRecentProblemsTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = CreateProblemViewCell(LstVwRecentProblems, "RemoveFromBookmarkedCommand");
                cell.SetValue(MoonProblemViewCell.CanAddToListProperty, false);
                // The recent list also gets its own view type and a remove-all command name.
                cell.SetValue(MoonProblemViewCell.ListViewTypeProperty, MoonListView.ViewTypes.Bookmarked20View);
                cell.SetValue(MoonProblemViewCell.RemoveAllCommandBindingProperty, "DeleteAllBookmarkedCommand");
                return cell;
            });
        }

        private DataTemplate CreateMyProblemsTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = CreateProblemViewCell(LstVwMyProblems, "RemoveMyProblemCommand");
                cell.SetValue(MoonProblemViewCell.CanAddToListProperty, false);
                return cell;
            });
        }

        private DataTemplate CreateSettersTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new MoonSetterViewCell();
                // Binding "." passes the whole row item as the setter.
                cell.SetBinding(MoonSetterViewCell.SetterProperty, new Binding("."));
                return cell;
            });
        }

        private MoonProblemViewCell CreateProblemViewCell(MoonListView listView, string removeCommandBinding)
        {
            var cell = new MoonProblemViewCell { StyleId = "problemViewCell" };
            cell.SetBinding(MoonProblemViewCell.ProblemProperty, new Binding("."));
            // The source is the list view, not the row, so the cell also sees the list's
            // BindingContext.
            cell.SetBinding(MoonProblemViewCell.ParentBindingContextProperty, new Binding("BindingContext", source: listView));
            cell.SetValue(MoonProblemViewCell.RemoveCommandBindingProperty, removeCommandBinding);
            return cell;
        }

        #endregion
    }
}
