using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore;


/// <summary>
/// Base class for all ToolViewModel classes.
/// </summary>
public abstract class ToolViewModel : ContentViewModel, IToolViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ToolViewModel"/> class.
    /// </summary>
    protected ToolViewModel(ILocalizationService localizationService)
        : base(localizationService)
    {
    }
}
