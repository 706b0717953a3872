/*
 * Stores a new property value and raises PropertyChanged for it, skipping both when the value has
 * not changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxdeTia.Extensions
{
    public static class ComponentModelExtensions
    {
        public static bool SetProperty<T>(this PropertyChangedEventHandler handler, object sender, ref T currentValue,
            T newValue, bool raiseIfTheSame = false,
            [CallerMemberName] string propertyName = "")
        {
            // Returns false and leaves the field untouched when the default comparer finds the
            // values equal, unless raiseIfTheSame forces the update.
            if (!raiseIfTheSame && EqualityComparer<T>.Default.Equals(currentValue, newValue)) return false;

            currentValue = newValue;
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));

            return true;
        }
    }
}
