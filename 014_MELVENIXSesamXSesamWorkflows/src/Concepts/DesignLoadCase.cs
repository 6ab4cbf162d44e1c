using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    /// <summary>
    /// Represents a single DLC that governs the environmental loads given to an analysis.
    /// </summary>
    public partial class DesignLoadCase : WorkspaceObjectSlimAttachDetachNotifications
    {
        // Default constructor used by dependency injection
        public DesignLoadCase()
        {
        }

        // Constructor used when creating a new instance in code.
        public DesignLoadCase(CompositeConcept parent, string name) : base(parent, name)
        {
        }

        public void MigrateLegacyProperties()
        {
            // Public entry to the legacy migration, so the owning table can run it on each load
            // case after its own deserialization.
            OnDeserialized();
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();
            // Values read from the old SimaBladed elements win over any current value, and are
            // cleared so a later save writes only the new names.
            if (!string.IsNullOrEmpty(LegacySimaBladedFolder))
            {
                // Goes through the property setter, so the folder is turned into a path relative
                // to the workspace.
                CoupledAnalysisFolder = LegacySimaBladedFolder;
                LegacySimaBladedFolder = null;
            }
            if (!string.IsNullOrEmpty(LegacySimaBladedFileName))
            {
                CoupledAnalysisFileName = LegacySimaBladedFileName;
                LegacySimaBladedFileName = null;
            }
        }
    }
}
