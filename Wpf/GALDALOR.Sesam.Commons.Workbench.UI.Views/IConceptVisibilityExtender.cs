/*
 * Contract for a concept extender that exposes a tristate, settable visibility flag.
 */
namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

public interface IConceptVisibilityExtender
{
    bool IsVisibilityStatusVisible { get; }

    bool IsVisibilityEnabled { get; }

    bool? IsVisible { get; set; }
}
