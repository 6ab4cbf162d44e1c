using System;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Base class for all browser view extenders for the concept view model.
    /// Some of the methods can be used as call-backs on change to the model when needed.
    /// </summary>
    public abstract class ConceptViewModelExtender : ObservableObject, ILocalizable, IConceptVisibilityExtender
    {
        /// <summary>
        /// Creates a new instance of the extender.
        /// </summary>
        /// <param name="owner">The owner of the extender.</param>
        /// <param name="localizationService"></param>
        protected ConceptViewModelExtender(ConceptViewModel owner, ILocalizationService localizationService)
        {
            // Every derived member reaches the concept through Owner, so a null owner is rejected
            // here rather than failing later. The localization service is stored as given, even
            // when null.
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            LocalizationService = localizationService;
        }

        /// <inheritdoc />
        public ILocalizationService LocalizationService { get; }

        /// <summary>
        /// Gets the owner of the extender.
        /// </summary>
        public ConceptViewModel Owner { get; }

        /// <summary>
        /// Shortcut to easily get the concept of an extender.
        /// </summary>
        public Concept Concept => Owner.Concept;

        /// <summary>
        /// Call-back for when a concept changes so that
        /// extenders can respond to a property change.
        /// </summary>
        /// <param name="message"></param>
        public virtual void HandleConceptPropertyChanged(PropertyChangedMessage message)
        {

        }

        /// <summary>
        /// Allows for an extender to respond to active concept change.
        /// </summary>
        public virtual void HandleActiveConceptChanged()
        {

        }

        /// <summary>
        /// Allows for an extender to cleanup any custom resources created by the extender.
        /// This method is called right before the extender itself is removed from the owner.
        /// Always call the base implementation when overriding this method.
        /// </summary>
        public virtual void Cleanup()
        {

        }

        /// <summary>
        /// If not true, hides the subconcepts that are added from the extender.
        /// CAUTION: if you add concepts through an extender, and hide them from the browser view,
        /// the user has no way to view the children, and thus are not able to execute or clean up these.
        /// </summary>
        public virtual bool IsVisibilityStatusVisible => false;

        /// <summary>
        /// Utilizes to filter activity input widgets in browser view by sorting out widgets that are not relevant for/ displayed in property view.
        /// </summary>
        public virtual bool IsVisibilityEnabled => false;

        /// <summary>
        /// Visibility Status for the concept in the browserview.
        /// </summary>
        public virtual bool? IsVisible { get; set; }
    }
}
