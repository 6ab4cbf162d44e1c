/*
 * Ribbon group model that holds an ordered, observable list of child controls under an optional
 * label. Items is created in the constructor, and its setter is private, so callers add and remove
 * controls on that one instance.
 */
using System.Collections.ObjectModel;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;
using System.Diagnostics.CodeAnalysis;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public class GroupViewModel : ItemsControlViewModel
{
    public GroupViewModel(string id, string label = null)
        : base(id)
    {
        Items = [];
        // The label is set after Items exists and goes through the inherited Label setter; leaving
        // it out stores null.
        Label = label;
    }

    [SuppressMessage("Performance", "CA1002:Do not expose generic lists", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    public ObservableCollection<ControlViewModel> Items { get; private set; }
}
