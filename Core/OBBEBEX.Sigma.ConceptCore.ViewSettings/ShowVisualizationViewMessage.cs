/*
 * Plain message carrying one settable boolean, IsVisualizationViewVisible, set at construction.
 */
namespace OBBEBEX.Sigma.ConceptCore.ViewSettings {
    public class ShowVisualizationViewMessage {
        public ShowVisualizationViewMessage(bool isVisualizationViewVisible) {
            IsVisualizationViewVisible = isVisualizationViewVisible;
        }

        public bool IsVisualizationViewVisible { get; set; }
    }
}
