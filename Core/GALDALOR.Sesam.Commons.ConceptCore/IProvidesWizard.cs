namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Return a wizard model for this concept
/// </summary>
public interface IProvidesWizard
{
    /// <summary>
    /// Return wizard model which defines a wizard that can manipulate the data of this concept 
    /// </summary>
    WizardModel WizardModel { get; }
}
