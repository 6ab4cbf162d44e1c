using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Static factory to retrieve finite element beam properties
    /// </summary>
    public static class FiniteElementBeamPropertiesFactory
    {
        /// <summary>
        /// Builds and returns a <see cref="IFiniteElementBeamProperties"/> object.
        /// </summary>
        /// <param name="sections">List of nodal sections</param>
        /// <param name="nodalOrientations">List of nodal orientations</param>
        /// <param name="nodalEccentricities">List of nodal eccentricities</param>
        /// <param name="delta">Tolerance for comparing properties</param>
        /// <returns>A <see cref="IFiniteElementBeamProperties"/> object</returns>
        public static IFiniteElementBeamProperties Create(List<INodalSection> sections, List<INodalBeamOrientation> nodalOrientations, List<INodalEccentricities> nodalEccentricities, double delta)
        {
            return new FiniteElementBeamProperties(sections, nodalOrientations, nodalEccentricities, delta);
        }

        /// <summary>
        /// Builds and returns a <see cref="IFiniteElementBeamProperties"/> object.
        /// </summary>
        /// <param name="finiteElement">A <see cref="IFiniteElement"/> object</param>
        /// <param name="delta">Tolerance for comparing properties</param>
        /// <returns>A <see cref="IFiniteElementBeamProperties"/> object</returns>
        public static IFiniteElementBeamProperties Create(IFiniteElement finiteElement, double delta)
        {
            // Non-1D elements get empty properties, even if they carry section lists.
            if (Gelmnt1.Is1DElement((finiteElement.ElementDataDefinition.SesamFiniteElementType)))
            {
                // Passes the element's lists through, and any of them may be null when unset.
                return new FiniteElementBeamProperties(finiteElement.Section,
                    finiteElement.Orientation, finiteElement.Eccentricity, delta);
            }

            // Empty properties via the parameterless constructor.
            return new FiniteElementBeamProperties();
        }

        /// <summary>
        /// Builds and returns a <see cref="IFiniteElementBeamProperties"/> object.
        /// </summary>
        /// <param name="sections">List of nodal sections</param>
        /// <param name="nodalOrientations">List of nodal orientations</param>
        /// <param name="nodalEccentricities">List of nodal eccentricities</param>
        /// <param name="delta">Tolerance for comparing properties</param>
        /// <returns>A <see cref="IFiniteElementBeamProperties"/> object</returns>
        public static IFiniteElementBeamProperties Create(List<INodalSection> sections, List<Point> nodalOrientations, List<Point> nodalEccentricities, double delta)
        {
            return new FiniteElementBeamProperties(sections, nodalOrientations, nodalEccentricities,
                delta);
        }
        /// <summary>
        /// Builds and returns a <see cref="IFiniteElementBeamProperties"/> object.
        /// </summary>
        /// <returns>A <see cref="IFiniteElementBeamProperties"/> object</returns>
        public static IFiniteElementBeamProperties Create()
        {
            return new FiniteElementBeamProperties();
        }
    }
}
