/*
 * A problem list cell that holds its problem and display options as bindable properties, and on
 * iOS adds destructive swipe actions. Each action takes its command name as a string and binds it
 * against ParentBindingContext rather than the cell's own context, with the current problem as its
 * parameter. The actions are built on the first context change that finds a problem and at least
 * one command name; after that only their parameter is updated, so later changes to the names or
 * to ParentBindingContext are not picked up.
 */
using System;
using System.Linq;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Problem list cell; on iOS it adds REMOVE (and, when given, REMOVE ALL) swipe actions bound
    /// by name to commands on the parent context.
    /// </summary>
    public class MoonProblemViewCell : MoonBaseViewCell
    {
        public static readonly BindableProperty ProblemProperty =
            BindableProperty.Create("Problem", typeof(ProblemView), typeof(MoonProblemViewCell), null, BindingMode.OneWay,
                                    null, null);

        /// <summary>
        /// Rows offer adding their problem to a list unless this is turned off.
        /// </summary>
        public static readonly BindableProperty CanAddToListProperty =
            BindableProperty.Create("CanAddToList", typeof(bool), typeof(MoonProblemViewCell), true, BindingMode.OneWay,
                                    null, null);

        public static readonly BindableProperty ListViewTypeProperty =
            BindableProperty.Create("ListViewType", typeof(MoonListView.ViewTypes), typeof(MoonProblemViewCell), MoonListView.ViewTypes.ProblemView, BindingMode.OneWay,
                                    null, null);

        /// <summary>
        /// Name of the command property on ParentBindingContext that REMOVE runs; when it is null
        /// or empty, no REMOVE action is added.
        /// </summary>
        public static readonly BindableProperty RemoveCommandBindingProperty =
            BindableProperty.Create("RemoveCommandBinding", typeof(string), typeof(MoonProblemViewCell), null, BindingMode.OneWay,
                                    null, null);

        /// <summary>
        /// Same as RemoveCommandBinding, for the REMOVE ALL action.
        /// </summary>
        public static readonly BindableProperty RemoveAllCommandBindingProperty =
            BindableProperty.Create("RemoveAllCommandBinding", typeof(string), typeof(MoonProblemViewCell), null, BindingMode.OneWay,
                                    null, null);

        /// <summary>
        /// Context the swipe actions bind their commands against, since the cell's own context is
        /// the problem.
        /// </summary>
        public static readonly BindableProperty ParentBindingContextProperty =
            BindableProperty.Create("ParentBindingContext", typeof(object), typeof(MoonProblemViewCell), null, BindingMode.OneWay,
                                    null, null);

        public ProblemView Problem
        {
            get { return (ProblemView)GetValue(ProblemProperty); }
            set { SetValue(ProblemProperty, value); }
        }

        public bool CanAddToList
        {
            get { return (bool)GetValue(CanAddToListProperty); }
            set { SetValue(CanAddToListProperty, value); }
        }

        public MoonListView.ViewTypes ListViewType
        {
            get { return (MoonListView.ViewTypes)GetValue(ListViewTypeProperty); }
            set { SetValue(ListViewTypeProperty, value); }
        }

        public string RemoveCommandBinding
        {
            get { return (string)GetValue(RemoveCommandBindingProperty); }
            set { SetValue(RemoveCommandBindingProperty, value); }
        }

        public string RemoveAllCommandBinding
        {
            get { return (string)GetValue(RemoveAllCommandBindingProperty); }
            set { SetValue(RemoveAllCommandBindingProperty, value); }
        }

        public object ParentBindingContext
        {
            get { return GetValue(ParentBindingContextProperty); }
            set { SetValue(ParentBindingContextProperty, value); }
        }

        public MoonProblemViewCell()
        {
            // The swipe actions are wired only on iOS.
            if (Device.RuntimePlatform == "iOS")
                BindingContextChanged += MoonProblemViewCell_BindingContextChanged;
        }

        /// <summary>
        /// Cells are reused, so the actions are created once and later only their parameter is
        /// pointed at the new problem.
        /// </summary>
        private void MoonProblemViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            // The check reads the bindable Problem property, not the new context; while it is null
            // this change is skipped and the next one tries again.
            if (Problem.IsNull())
                return;

            // An empty list means the actions are not built yet; if both command names are empty,
            // it stays empty and the build is retried on every later change.
            if (ContextActions.Count == 0)
            {
                if (RemoveCommandBinding.IsNotEmpty())
                    ContextActions.Add(CreateAction("REMOVE", RemoveCommandBinding));

                if (RemoveAllCommandBinding.IsNotEmpty())
                    ContextActions.Add(CreateAction("REMOVE ALL", RemoveAllCommandBinding));
            }
            else
            {
                // ToList copies the list but not the items, so each existing MenuItem has its
                // parameter set in place to the cell's current problem.
                ContextActions.ToList().ForEach(it => it.CommandParameter = Problem);
            }
        }

        private MenuItem CreateAction(string text, string commandBinding)
        {
            // The action's context is ParentBindingContext as it is right now, so the named
            // command is resolved on that object and not on the problem.
            var action = new MenuItem
            {
                Text = text,
                IsDestructive = true,
                BindingContext = ParentBindingContext,
                CommandParameter = Problem,
            };

            // Being a OneWay binding, the action follows later changes to that command property on
            // the parent context.
            action.SetBinding(MenuItem.CommandProperty, new Binding(commandBinding, BindingMode.OneWay));
            return action;
        }
    }
}
