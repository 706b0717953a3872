/*
 * List cell for a bookmarked problem. Its height follows the bound problem, and on iOS it keeps a
 * single REMOVE context action. That action is bound against a separate parent binding context, so
 * its command comes from the page rather than from the problem. On each binding context change the
 * action's parameter is reset to the current problem.
 */
using System;
using System.Linq;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonBookmarkProblemViewCell: MoonBaseViewCell
    {
        public static readonly BindableProperty ProblemProperty =
            BindableProperty.Create("Problem", typeof(ProblemView), typeof(MoonBookmarkProblemViewCell), null, BindingMode.OneWay,
                                    null, OnProblemChanged);

        /// <summary>
        /// Holds the path of the remove command, which is resolved on ParentBindingContext and not
        /// on the cell's own context.
        /// </summary>
        public static readonly BindableProperty RemoveCommandBindingProperty =
            BindableProperty.Create("RemoveCommandBinding", typeof(string), typeof(MoonBookmarkProblemViewCell), null, BindingMode.OneWay,
                                    null, null);


        public static BindableProperty ParentBindingContextProperty =
            BindableProperty.Create("ParentBindingContext", typeof(object), typeof(MoonBookmarkProblemViewCell), null, BindingMode.OneWay,
                                    null, null);

        /// <summary>
        /// A problem with a non-empty NumberOfTries gets 105 units of height and one without it
        /// gets 95. A null problem leaves the height as it was.
        /// </summary>
        private static void OnProblemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var problemView = newValue as ProblemView;

            if(problemView.IsNotNull())
            {
                var cell = bindable as MoonBookmarkProblemViewCell;

                if (problemView.NumberOfTries.IsNotEmpty())
                     cell.Height = 105;
                else
                    cell.Height = 95;
            }
        }

        public ProblemView Problem
        {
            get { return (ProblemView)GetValue(ProblemProperty); }
            set { SetValue(ProblemProperty, value); }
        }

        public object ParentBindingContext
        {
            get { return GetValue(ParentBindingContextProperty); }
            set { SetValue(ParentBindingContextProperty, value); }
        }

        public string RemoveCommandBinding
        {
            get { return (string)GetValue(RemoveCommandBindingProperty); }
            set { SetValue(RemoveCommandBindingProperty, value); }
        }        

        /// <summary>
        /// The handler is only attached on iOS, so other platforms never get the REMOVE context
        /// action.
        /// </summary>
        public MoonBookmarkProblemViewCell()
        {
            if (Device.RuntimePlatform == "iOS")
                BindingContextChanged += MoonProblemViewCell_BindingContextChanged;
        }

        /// <summary>
        /// Cells are reused, so the action is built once. Later context changes only point its
        /// CommandParameter at the new problem.
        /// </summary>
        private void MoonProblemViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            if (Problem.IsNotNull())
            {
                if (ContextActions.Count == 0)
                {
                    // The item's BindingContext is the parent context, so the command binding
                    // below is looked up there. The problem travels as the parameter.
                    var p = new MenuItem
                    {
                        Text = "REMOVE",
                        IsDestructive = true,
                        BindingContext = ParentBindingContext, 
                        CommandParameter = Problem,
                    };

                    // With no binding path the item is still added, but it has no command.
                    if (RemoveCommandBinding.IsNotEmpty())
                        p.SetBinding(MenuItem.CommandProperty, new Binding(RemoveCommandBinding, BindingMode.OneWay));

                    ContextActions.Add(p);
                }
                else
                {
                    // The first action is taken as the delete action, since this handler adds only
                    // that one.
                    var deleteAction = ContextActions.FirstOrDefault();

                    if (deleteAction.IsNotNull())
                    {
                        deleteAction.CommandParameter = Problem;
                    }
                }
            }
        }
    }
}
