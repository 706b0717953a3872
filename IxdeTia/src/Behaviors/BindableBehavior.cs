/*
 * Keeps a reference to the attached element and copies that element's BindingContext onto the
 * behavior, both on attach and again each time the element's context changes. Properties bound on
 * the behavior therefore see the same data as the element.
 */
using Xamarin.Forms;

namespace IxdeTia.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject
        {
            get;
            private set;
        }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            AssociatedObject = visualElement;

            if (visualElement.BindingContext != null)
                BindingContext = visualElement.BindingContext;

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        /// <summary>
        /// Detaching only removes the context-change handler, and AssociatedObject keeps its last
        /// value.
        /// </summary>
        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }

}
