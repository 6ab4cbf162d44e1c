/*
 * Ribbon button that opens a popup of child buttons. Items holds only ButtonViewModel entries, so
 * nested popups and other control kinds cannot be added. The list is created in the constructor,
 * and because the setter is private, bindings and callers work on that one instance.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

public class PopupButtonViewModel : ButtonBaseViewModel
{
    public PopupButtonViewModel(string id)
        : base(id)
    {
        Items = [];
    }

    [SuppressMessage("Usage", "CA2227:Collection properties should be read only", Justification = "Required because of binding")]
    [SuppressMessage("Performance", "CA1002:Do not expose generic lists", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    public ObservableCollection<ButtonViewModel> Items { get; private set; }
}
