/*
 * Base for content panes. At construction it sets the tooltip to the class name, makes the pane
 * visible and uses the assembly-qualified type name as ContentId. It also exposes an icon derived
 * from the concrete type and the activity, visibility, tooltip and description state, each written
 * through SetValue.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;

namespace GALDALOR.Sesam.Commons.PresentationCore;

public abstract class ContentViewModel : ViewModelBase, IContentViewModel
{
    private string description;
    private bool isActive;
    private bool isVisible;
    private string toolTip;

    protected ContentViewModel(ILocalizationService localizationService)
        : base(localizationService)
    {
        ToolTip = GetType().Name;
        IsVisible = true;
        
        // ContentId is the same for every instance of one concrete type unless a caller overwrites
        // it.
        ContentId = GetType().AssemblyQualifiedName;
    }

    public string ContentId { get; set; }

    public System.Windows.Media.ImageSource Icon
    {
        get
        {
            // Computed on every read, using the runtime type rather than this base class.
            var currentType = GetType();
            // Replace swaps every occurrence, e.g. "ProjectViewModel" becomes "ProjectView".
            string viewName = currentType.Name.Replace("ViewModel", "View");
            return IconProvider.GetIcon(currentType.Assembly, viewName);
        }
    }

    public bool IsActive
    {
        get { return isActive; }
        set { SetValue(ref isActive, value, nameof(IsActive)); }
    }

    public bool IsVisible
    {
        get { return isVisible; }
        set { SetValue(ref isVisible, value, nameof(IsVisible)); }
    }

    public string ToolTip
    {
        get { return toolTip; }
        set { SetValue(ref toolTip, value, nameof(ToolTip)); }
    }

    string IContentViewModel.Title
    {
        get { return Title; }
    }

    public string Description
    {
        get { return description; }
        set { SetValue(ref description, value, nameof(Description)); }
    }

    public override string ToString()
    {
        // Returns Title, which stays null until a subclass sets it.
        return Title;
    }

    /// <summary>
    /// Null means the pane has no contextual tabs; subclasses override to supply them.
    /// </summary>
    public virtual ContextualTabGroupViewModel CreateContextualTabs()
    {
        return null;
    }
}
