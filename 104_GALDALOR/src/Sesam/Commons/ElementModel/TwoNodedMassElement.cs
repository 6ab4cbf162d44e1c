using System;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class TwoNodedMassElement : MassElement
    {
        /// <summary>
        /// Passes the plane on to the base class, as the other elements do, so a cut plane is applied.
        /// </summary>
        public override MassMatrix GetMassMatrix(SuperElement parent, Plane? crossSection, Double? inputDensity = null)
        {
            return base.GetMassMatrix(parent, crossSection, inputDensity);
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
