using System;
using System.Linq;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create
{
    /// <summary>
    /// Weldline type Definition who derives from WeldLineDefinition.
    /// </summary>
    public class WeldNormalLineDefinitionCoordinates : IWeldNormalLineDefinition
    {
        /// <summary>
        /// The type is fixed at Coordinates. Both points default to Double.MinValue in every
        /// component, and the create directive reads that value as not given.
        /// </summary>
        private readonly WeldNormalLineDefinitionType definitionType = WeldNormalLineDefinitionType.Coordinates;

        /// <summary>
        /// Gets the definition type.
        /// </summary>
        public WeldNormalLineDefinitionType Type => definitionType;

        /// <summary>
        /// Selection type on the directive.
        /// </summary>
        public enum CoordinateSelectionType
        {
            /// <summary>
            /// Corresponds to THIS-LEVEL
            /// </summary>
            CurrentSuperElement,

            /// <summary>
            /// Corresponds to TOP-LEVEL
            /// </summary>
            TopLevelSuperElement,

            /// <summary>
            /// Unknown selection type.
            /// </summary>
            Unknown
        }

        /// <summary>
        /// Gets/Sets the coordinate type selection.
        /// </summary>
        public CoordinateSelectionType CoordinateType { get; set; } = CoordinateSelectionType.Unknown;

        /// <summary>
        /// Gets or sets the coordinates of the first point.
        /// </summary>
        public (double, double, double) Point1Coordinates { get; set; } = (Double.MinValue, Double.MinValue, Double.MinValue);

        /// <summary>
        /// Gets or sets the coordinates of the optional second point.
        /// </summary>
        public (double, double, double) Point2Coordinates { get; set; } = (Double.MinValue, Double.MinValue, Double.MinValue);

    }
}
