/*
 * Root model for the ribbon backstage. It always carries the fixed id "Backstage", so the base
 * check that rejects blank ids never fails here. Its child controls live in Items, which is
 * created once in the constructor and cannot be replaced, only changed in place.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public class BackstageViewModel : ItemsControlViewModel
{
    public BackstageViewModel()
        : base("Backstage")
    {
        Items = [];
    }

    [SuppressMessage("Performance", "CA1002:Do not expose generic lists", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    public ObservableCollection<ControlViewModel> Items { get; private set; }
}
