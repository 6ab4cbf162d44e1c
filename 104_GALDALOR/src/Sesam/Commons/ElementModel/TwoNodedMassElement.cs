using System;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class TwoNodedMassElement : MassElement
    {
        /// <summary>
        /// The plane is dropped, so the full mass is returned whether or not a cut plane is given.
        /// </summary>
        public override MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, Double? inputDensity = null)
        {
            return base.GetMassMatrix(parent, null, inputDensity);
        }

        /// <summary>
        /// Passes the planes straight on to the base class without the single-plane override above
        /// being involved.
        /// </summary>
        public override MassMatrix GetMassMatrix(SuperElement parent, IList<Plane> crossSections, Double? inputDensity = null)
        {
            return base.GetMassMatrix(parent, crossSections, inputDensity);
        }

        public override Boolean IsContainedInLoadCase(Int32 llc)
        {
            return true;
        }
    }
}
