/*
 * Contract for an object that can be asked to refresh its bindings.
 */
namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

public interface IBindingUpdater
{
    void UpdateBindings();
}
