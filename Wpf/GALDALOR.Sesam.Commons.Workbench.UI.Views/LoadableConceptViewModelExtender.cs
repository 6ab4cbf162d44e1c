/*
 * Exposes the loading message, progress and state of the owner's concept when it implements
 * ILoadableConcept. Otherwise it falls back to null, zero and the default LoadingState. Concept
 * property-change messages for exactly these three properties are re-raised under the same name so
 * that bindings refresh; all other names are ignored.
 */
using System.Linq.Expressions;
using System.Windows;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  public class LoadableConceptViewModelExtender : ConceptViewModelExtender
  {
    #region Constructors / Init

    public LoadableConceptViewModelExtender(ConceptViewModel owner, ILocalizationService localizationService)
      : base(owner, localizationService)
    { }

    #endregion

    #region Properties

    public string LoadingMessage => (Concept as ILoadableConcept)?.LoadingMessage;

    public double LoadingProgress => (Concept as ILoadableConcept)?.LoadingProgress ?? default;

    public LoadingState LoadingState => (Concept as ILoadableConcept)?.LoadingState ?? default;

    #endregion Properties

    #region Methods

    public override void HandleConceptPropertyChanged(PropertyChangedMessage message)
    {
      var propertyName = message.PropertyName;

      // The three checks mirror the three properties above; a property added there needs a
      // matching check here, or it will not refresh.
      if (ExpressionUtilities.Equals<ILoadableConcept, string>(propertyName, e => e.LoadingMessage)
        || ExpressionUtilities.Equals<ILoadableConcept, double>(propertyName, e => e.LoadingProgress)
        || ExpressionUtilities.Equals<ILoadableConcept, LoadingState>(propertyName, e => e.LoadingState))
      {
        this.RaisePropertyChanged(propertyName);
      }
    }

    #endregion
  }
}
