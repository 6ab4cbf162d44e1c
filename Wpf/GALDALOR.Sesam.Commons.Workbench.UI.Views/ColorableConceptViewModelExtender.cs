using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.One.Graphics;
using Color = GALDALOR.Sesam.Commons.ConceptCore.Color;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Browser view extender that adds support for colorable concepts.
    /// </summary>
    public class ColorableConceptViewModelExtender : ConceptViewModelExtender
    {
        /// <summary>
        /// Creates a new instance of the extender.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="localizationService"></param>
        public ColorableConceptViewModelExtender(ConceptViewModel owner, ILocalizationService localizationService)
            : base(owner, localizationService)
        {
        }

        /// <summary>
        /// Gets the color of the concept.
        /// </summary>
        public Color Color => Concept is IColorable colorable ? colorable.Color : (Color)Colors.Transparent;

        /// <summary>
        /// Call-back triggered when the owner concept has had a property change.
        /// </summary>
        /// <param name="message"></param>
        public override void HandleConceptPropertyChanged(PropertyChangedMessage message)
        {
            if (message.PropertyName == nameof(IColorable.Color))
            {
                // Color is re-read from the concept on every change notification. Non-colorable
                // concepts always show transparent.
                RaisePropertyChanged(nameof(Color));
            }
        }
    }
}
