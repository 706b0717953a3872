/*
 * Base for bindable objects. It raises PropertyChanged and runs the actions stored in _actions
 * under a property's name whenever that property changes. The constructor subscribes
 * OnPropertyChanged to the object's own event, so every notification reaches those actions.
 * ClearEvents, also run by Dispose, empties the actions and detaches all subscribers; after that,
 * setters still store values but notify no one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IxdeTia.Extensions;

namespace IxdeTia.Helpers
{
    /// <summary>
    /// Base Notify
    /// </summary>
    public class BaseNotify : INotifyPropertyChanged, IDisposable
    {
        // Actions register in dictionary
        private readonly Dictionary<string, List<Action>> _actions = new Dictionary<string, List<Action>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseNotify()
        {
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose()
        {
            ClearEvents();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Hands the event's current delegate to SetProperty, which assigns the field and raises
        /// the event for propertyName.
        /// </summary>
        internal bool SetPropertyChanged<T>(ref T currentValue, T newValue, bool raiseIfTheSame = false, [CallerMemberName] string propertyName = "")
        {
            return (PropertyChanged).SetProperty(this, ref currentValue, newValue, raiseIfTheSame, propertyName);
        }

        /// <summary>
        /// Raises a notification without changing a field, for computed properties such as
        /// ClimberString.
        /// </summary>
        public void SetPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // A null property name, which means all properties changed, runs no actions.
            if (propertyChangedEventArgs.PropertyName == null || !_actions.TryGetValue(propertyChangedEventArgs.PropertyName, out var list)) return;

            foreach (var action in list)
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Clear events
        /// </summary>
        public void ClearEvents()
        {
            _actions.Clear();

            if (PropertyChanged == null) return;

            foreach (var e in PropertyChanged.GetInvocationList())
            {
                // GetInvocationList returns a copy, so removing handlers while looping over it is
                // allowed; the object's own OnPropertyChanged is removed too.
                PropertyChanged -= (PropertyChangedEventHandler)e;
            }
        }
    }
}
