namespace GALDALOR.Sesam.Commons.ElementModel {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using OBBEBEX.Commons.Mathematics.QuantitiesTypes;
    using OBBEBEX.One.Geometry;

    /// <summary>
    /// Class Implementing the few Element functions that is necessary to implement.
    /// </summary>
    public class OneNodedMassElement : MassElement {

        /// <summary>
        /// Gets the offset index of the mass eccentricity relative to
        /// the element eccentricity array.
        /// </summary>
        public int EccentricityIndex {
            // The getter always returns 0, whatever was assigned, so the mass eccentricity is
            // always read from the first slot of the element eccentricity array.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
            // The private setter discards its value, so no assignment can move the index away from
            // 0.
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { }
        }

        /// <summary>
        /// Gets the ElementMassMatrix.
        /// </summary>
        public OneNodedElementMassMatrix ElementMassMatrix {
            // Only this class can assign the matrix. Outside code sees whatever the class stored,
            // or null if nothing was stored.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Gets the position of the element in the global coordinate system.
        /// </summary>
        /// <param name="parent">The owning super element.</param>
        /// <returns>The position of the element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetPosition(SuperElement parent) {
            // As shown, this returns null for any parent, so callers must handle a missing
            // position before using it.
            return null;
        }

        /// <summary>
        /// Gets the position of the element in the global coordinate system, with compensation for
        /// the key point in the lcs may be offset.
        /// </summary>
        /// <param name="parent">The owning super element.</param>
        /// <returns>The position of the element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetPositionWithEccentricity(SuperElement parent) {
            // Like GetPosition, this returns null here, so the eccentricity-compensated position
            // can be absent too.
            return null;
        }

        /// <summary>
        /// Read-only from outside. It stays null unless this class assigns it.
        /// </summary>
        public Matrix3D LocalTransformation {
            // The getter returns the stored transformation as it is; nothing is computed on read.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Gets the mass matrix of the element in terms of a 1x1 matrix containing a mass in kg.
        /// </summary>
        /// <param name="parent">The owning super element.</param>
        /// <param name="crossSection">The cross section.</param>
        /// <param name="inputDensity">The input density.</param>
        /// <returns>The mass matrix of the element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, double? inputDensity = null) {
            // Returns null for every cross section and density, so a mass summation must treat a
            // null result as no contribution.
            return null;
        }

        /// <summary>
        /// Gets the mass matrix of the element in terms of a 1x1 matrix containing a mass in kg.
        /// </summary>
        /// <param name="parent">The owning super element.</param>
        /// <param name="crossSections">The cross sections.</param>
        /// <param name="inputDensity">The input density.</param>
        /// <returns>The mass matrix of the element.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MassMatrix GetMassMatrix(SuperElement parent, IList<Plane> crossSections, double? inputDensity = null) {
            // The list overload also returns null, whether the list is empty, null or holds
            // several planes.
            return null;
        }

        /// <summary>
        /// Gets center line numbers.
        /// </summary>
        /// <param name="llc">The load case number.</param>
        /// <returns>Center line numbers.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int[] GetLines(int llc) {
            // Returns null rather than an empty array, so callers that iterate must check for null
            // first.
            return null;
        }

        /// <summary>
        /// Overrides the base membership test for load cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsContainedInLoadCase(int llc) {
            // Always true, so the element appears in every load case number, including zero and
            // negative ones.
            return true;
        }

        /// <summary>
        /// An empty body: resolving references keeps nothing from elref or temporaryData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetReferences(ElementDataReference elref, SuperElementLoader temporaryData) { }
        
    }
}
