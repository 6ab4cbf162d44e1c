/*
 * Base for view models: a PropertyChanged event that hides ReactiveObject's own, raised by name
 * through OnPropertyChanged.
 */
using System.ComponentModel;
using System.Reflection;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public class ViewModelBase : ReactiveObject, INotifyPropertyChanged {
    public new event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises a change for every public property of the runtime type, derived ones included, so
    /// bindings refresh all of them at once.
    /// </summary>
    public void RaisePropertyChangedForAllProperties() {
        var properties = GetType().GetProperties();
        foreach (PropertyInfo property in properties) {
            OnPropertyChanged(property.Name);
        }
    }
}
