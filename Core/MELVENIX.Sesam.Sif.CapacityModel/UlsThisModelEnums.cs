/*
 * Nested enumerations for the capacity model: geometric classifications (axis side, stress
 * extraction paths and segments, element dissection) and several two-valued option switches.
 * Because they are nested, code refers to them as UlsThisModelEnums.UlsAxisSide and so on.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class UlsThisModelEnums
    {
        /// <summary>
        /// NotDefined is -1 rather than 0, so an uninitialised field of this type holds 0, which is
        /// Left, not NotDefined. The other enums that have NotDefined behave the same way.
        /// </summary>
        public enum UlsAxisSide
        {
            NotDefined = -1,
            Left = 0,
            Right = 1,
            OnAxis = 2,
        };

        public enum UlsElementStressExtraction
        {
            NotDefined = -1,
            ConnectedToOneNode = 0,
            ParallelToElementLine = 1,
            OneDissectedLineAndConnectedToNode = 2,
            TwoDissectedLines = 3,
            ParallelToElementDiagonal = 4,
            ConnectedBetweenTwoNodes = 5,
        }

        /// <summary>
        /// Member names overlap with UlsElementStressExtraction but the numbers do not:
        /// ConnectedToOneNode is 0 there and 5 here. Convert between the two by name, not by an
        /// integer cast.
        /// </summary>
        public enum UlsElementStressExtractionSegment {
            NotDefined = -1,
            OuterBoundaryLine = 0,
            NodeToNodeDiagonalLine = 1,
            NodeToDissectedLine = 2,
            DissectedLineToNode = 3,
            DissectedLineToDissectedLine = 4,
            ConnectedToOneNode = 5,
            ConnectedBetweenTwoNodes = 6
        }

        /// <summary>
        /// Each right-side value is three above its left-side match, e.g.
        /// ConnectedToTheLeftAt2Nodes is 5 and ConnectedToTheRightAt2Nodes is 8.
        /// </summary>
        public enum UlsElementDissection
        {
            NotDefined = -1,
            NotDissectedOrConnected = 0,
            Dissected = 1,
            DissectedAndConnectedToNode = 2,
            DissectedThroughDiagonal = 3,
            ConnectedToTheLeftAt1Node = 4,
            ConnectedToTheLeftAt2Nodes = 5,
            ConnectedToTheLeftAt3Nodes = 6,
            ConnectedToTheRightAt1Node = 7,
            ConnectedToTheRightAt2Nodes = 8,
            ConnectedToTheRightAt3Nodes = 9,
        };

        public enum UlsStressExtractionType
        {
            ElementLineAndDissection = 0,
            Dissection = 1,
        };

        /// <summary>
        /// In this and the following Yes/No switches No is 0, so a default value means No.
        /// </summary>
        public enum UlsIgnoreAlphaError
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsIgnoreBetaError
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsIgnorePlaneStressStateError
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsPerformRpc201TopologyCheck
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsThrowForErrors
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsThrowForWarnings
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsWriteDebugInfo
        {
            No = 0,
            Yes = 1,
        };

        public enum UlsCheckType
        {
            Standard = 0,
            Simplified = 1,
        };
    }
}
