// Raises PropertyChanged and stores property values; used by ValidatableObject, UndoableObject and
// the concepts.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>The base of the model objects: property storage with change notification.</summary>
    public abstract class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged for the named property.</summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged(PropertyChangedEventArgsEx e)
        {
            RaisePropertyChanged((PropertyChangedEventArgs)e);
        }

        /// <summary>Raises PropertyChanged with the old and new value of the property.</summary>
        protected void RaisePropertyChanged(object oldValue, object newValue, string propertyName)
        {
            RaisePropertyChanged(new PropertyChangedEventArgsEx(propertyName, oldValue, newValue, PropertyChangedFlags.None));
        }

        protected virtual void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>Called after a stored value changed (derived classes validate, record undo, ...).</summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgsEx e)
        {
            RaisePropertyChanged(e);
        }

        /// <summary>Stores the value and notifies the change, as <see cref="SetValue{T}(ref T, T, string)"/>.</summary>
        protected bool SetPropertyWithAutomaticChangeNotification<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref field, value, propertyName);
        }

        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref field, value, propertyName, PropertyChangedFlags.None);
        }

        protected bool SetValue<T>(ref T field, T value, PropertyChangedFlags flags, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref field, value, propertyName, flags);
        }

        /// <summary>Stores the value and notifies; false (and nothing raised) when it equals the old one.</summary>
        protected virtual bool SetValue<T>(ref T field, T value, string propertyName, PropertyChangedFlags flags)
        {
            if (Equals(field, value))
            {
                return false;
            }

            var oldValue = field;
            field = value;
            OnPropertyChanged(new PropertyChangedEventArgsEx(propertyName, oldValue, value, flags));
            return true;
        }
    }
}
