/*
 * Extends DefaultSelectionManager so that selecting or deselecting a composite model acts on each
 * model it contains instead of on the composite, and each call passes on only the models whose
 * state would change.
 */
using OBBEBEX.One.Graphics;
using GALDALOR.Belvara.Commons.Workbench.UI.Visualization;

#nullable enable

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// Extended version of <see cref="DefaultSelectionManager"/>
    /// </summary>
    public class SelectionManager : DefaultSelectionManager
    {
        /// <inheritdoc/>
        public new void Select(Model model)
        {
            // These methods are declared with new, so they run only when called through a
            // SelectionManager reference. Composites are expanded with GetAllModels and never
            // passed to base.Select themselves.
            if (model is CompositeModel composite)
            {
                foreach (var subModel in composite.GetAllModels())
                {
                    if (!IsSelected(subModel))
                    {
                        base.Select([subModel]);
                    }
                }
            }
            else if (!IsSelected(model))
            {
                base.Select([model]);
            }
        }

        /// <inheritdoc/>
        public new void DeSelect(Model model)
        {
            // Mirrors Select: composites are expanded, and only models that are currently selected
            // are passed to base.DeSelect.
            if (model is CompositeModel composite)
            {
                foreach (var subModel in composite.GetAllModels())
                {
                    if (IsSelected(subModel))
                    {
                        base.DeSelect([subModel]);
                    }
                }
            }
            else if (IsSelected(model))
            {
                base.DeSelect([model]);
            }
        }
    }
}
