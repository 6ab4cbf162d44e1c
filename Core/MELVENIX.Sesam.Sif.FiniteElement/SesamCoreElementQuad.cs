/*
 * Element classes that delegate warp handling to an ISesamCoreWarpControl built once from the
 * element's local node coordinates. Both constructors create that control after the base
 * constructor has run. ComputeThePurgedDisplacementVector and UseTheWarpingCorrector simply
 * forward to it, and SesamCoreElementQuadWarp inherits all of this unchanged.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class SesamCoreElementQuad : SesamCoreElement2DFlat
    {
        /// <summary>
        /// Set once in each constructor and never replaced, so every warp-related call on the
        /// element goes through the same control.
        /// </summary>
        protected readonly ISesamCoreWarpControl SesamCoreWarpControl;
         public SesamCoreElementQuad(
            SesamFiniteElementType elementType,
            List<Point> nodeCoordinates,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
            : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext)
        {
            // Runs after the base constructor, so GetLocalNodeCoordinates sees the state the base
            // has already set up.
            SesamCoreWarpControl = SesamCoreWarpControlFactory.Create(this.GetLocalNodeCoordinates());
        }

        public SesamCoreElementQuad(
            SesamFiniteElementType elementType,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
            : base(elementType, nodeThicknesses, sesamCoreContext)
        {
            SesamCoreWarpControl = SesamCoreWarpControlFactory.Create(this.GetLocalNodeCoordinates());
        }

        /// <summary>
        /// Sealed so subclasses cannot change the coordinates the constructors pass to the warp
        /// control factory; an override would otherwise run before the subclass constructor body.
        /// </summary>
        protected sealed override List<Point> GetLocalNodeCoordinates()
        {
            return base.GetLocalNodeCoordinates();
        }

        public override double[] ComputeThePurgedDisplacementVector(double[] localDisplacements)
        {
            return this.SesamCoreWarpControl.ComputeThePurgedDisplacementVector(localDisplacements);
        }

        public override bool UseTheWarpingCorrector => this.SesamCoreWarpControl.UseTheWarpingCorrector;
    }

    /// <summary>
    /// Adds no members and differs from SesamCoreElementQuad only in runtime type, which the
    /// coordinate-based CreateSpecific assigns to Ctss and Qass.
    /// </summary>
    public class SesamCoreElementQuadWarp : SesamCoreElementQuad
    {
        public SesamCoreElementQuadWarp(
            SesamFiniteElementType elementType,
            List<Point> nodeCoordinates,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
            : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext)
        { }

        public SesamCoreElementQuadWarp(
            SesamFiniteElementType elementType,
            List<double> nodeThicknesses,
            SesamCoreContext sesamCoreContext)
            : base(elementType, nodeThicknesses, sesamCoreContext)
        { }
    }
}
