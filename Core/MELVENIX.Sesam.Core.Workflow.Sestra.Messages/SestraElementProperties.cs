using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// The properties that describe a given element to Sestrac when a result is computed on that element.
    /// </summary>
    public class SestraElementProperties
    {
        /// <summary>
        /// The current FEM system's internal element ID
        /// </summary>
        public int InternalElementId => (int)Gelmnt1[2];

        /// <summary>
        /// The element ID as specified by the user.
        /// </summary>
        /// <returns>Element's external ID.</returns>
        public int ExternalElementId => (int)Gelmnt1[1];

        /// <summary>
        /// Both ID properties throw when Gelmnt1 is null.
        /// </summary>
        public ISesamCoreElement? Element { get; set; }

        public ISesamCoreMaterial? Material { get; set; }

        public double[]? Gelmnt1 { get; set; }

        public IElementStressResultSpecification? ResultSpecification { get; set; }
    }
}
