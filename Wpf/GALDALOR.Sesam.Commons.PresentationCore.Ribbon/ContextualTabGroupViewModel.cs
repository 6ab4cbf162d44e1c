using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

/// <summary>
/// Describes a group of contextual tabs.
/// </summary>
public class ContextualTabGroupViewModel : ItemsControlViewModel
{
    /// <summary>
    /// Group returned by ContentViewModel.CreateContextualTabs. Its IsActive is separate from the
    /// content's own IsActive.
    /// </summary>
    private Color color;
    private bool isActive;

    /// <summary>
    /// Initializes a new instance of the <see cref="ContextualTabGroupViewModel"/> class.
    /// </summary>
    /// <param name="id">The control id</param>
    public ContextualTabGroupViewModel(string id)
        : base(id)
    {
        // Starts empty. The property can never be replaced, so callers add tabs to this same
        // collection.
        Tabs = [];
    }

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    public Color Color
    {
        get
        {
            return color;
        }

        set
        {
            // Notifies through SetValue, so a bound view follows color changes.
            SetValue(ref color, value, nameof(Color));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this contextual tab group is active.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return isActive;
        }

        set
        {
            SetValue(ref isActive, value, nameof(IsActive));
        }
    }

    /// <summary>
    /// Gets the tabs.
    /// </summary>
    [SuppressMessage("Performance", "CA1002:Do not expose generic lists", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "Prism.MVVM does not have strong typed ObservableCollection resolver")]
    public ObservableCollection<TabViewModel> Tabs { get; private set; }
}
