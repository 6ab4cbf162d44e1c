/*
 * Contract pairing an ISesamCoreElement with its ISesamCoreMaterial to produce stresses and forces
 * at result points from node displacements. It works at one point, at many points, along one line,
 * or between two lines with their line codes. Each stress overload takes the displacements as a
 * List of INodeDisplacement.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface ISesamCoreElementStressComputer
    {
        SesamFiniteElementType ElementType { get; }
        ISesamCoreElement SesamCoreElement { get; }
        ISesamCoreMaterial SesamCoreMaterial { get; }
        IElementStressAndForce ResultPointStresses(Point point, List<INodeDisplacement> nodeDisplacements);
        List<IElementStressAndForce> ResultPointStresses(List<Point> points, List<INodeDisplacement> nodeDisplacements);
        List<IElementStressAndForce> ResultPointStresses(List<Point> points, ElementLine line, ElementSide side, List<INodeDisplacement> nodeDisplacements, ElementLineStressOption stressOption);
        List<IElementStressAndForce> ResultPointStresses(List<Point> points, ElementLine lineA, ElementLine lineB, ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side, List<INodeDisplacement> nodeDisplacements, ElementLineStressOption stressOption);
        /// <summary>
        /// Both specification methods take the same point list; they differ only in which
        /// specification path they follow, and the second is named for the Sesam core.
        /// </summary>
        IElementStressResultSpecification ResultPointSpecification(List<Point> point);
        IElementStressResultSpecification ResultPointSpecificationSesamCore(List<Point> point);
        List<Point> NodeCoordinates { get; }
        /// <summary>
        /// Accepts the displacements as a read-only list and returns a List that includes 6 DOF
        /// mid-node displacements.
        /// </summary>
        List<INodeDisplacement> Add6DofMidNodeDisplacement(IReadOnlyList<INodeDisplacement> displacements);
    }
}
