/*
 * A stress-point provider whose four overrides all throw NotImplementedException, each naming this
 * class in its message. Any attempt to get points for this element type therefore fails.
 */
using System;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// The overrides replace the base messages, so the exception text identifies this element type
    /// rather than the base class.
    /// </summary>
    public class ElementStressPointsEltype25 : ElementStressPoints
    {
        public override ElementStressPointsData GetDefaultInPlaneStressPoints()
        {
            throw new NotImplementedException("ElementStressPointsEltype25::GetDefaultInPlaneStressPoints");
        }

        public override ElementStressPointsData GetDefaultThroughThicknessStressPoints()
        {
            throw new NotImplementedException("ElementStressPointsEltype25::GetDefaultThroughThicknessStressPoints");
        }

        public override ElementStressPointsData GetInPlaneStressPoints(int intRule)
        {
            throw new NotImplementedException("ElementStressPointsEltype25::GetInPlaneStressPoints");
        }

        public override ElementStressPointsData GetThroughThicknessStressPoints(int intRule)
        {
            throw new NotImplementedException("ElementStressPointsEltype25::GetThroughThicknessStressPoints");
        }
    }
}
