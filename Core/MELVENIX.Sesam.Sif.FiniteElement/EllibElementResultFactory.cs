using System;
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Factory class for implementation of IBasicElementResult to provide data for Sesam result computer
    /// </summary>
    public static class EllibElementResultFactory
    {
        /// <summary>
        /// Create IBasicElementResult
        /// </summary>
        /// <param name="resultPoints">Result point in local element reference</param>
        /// <param name="stressComponents">Stress components ordering in sigma: RdstressComp.RDSTRX [, [RdstressComp.RDSTRY, [ RdstressComp.RDSTRZ [, [ RdstressComp.RDTXY [, [ RdstressComp.RDTXZ [, RdstressComp.RDTYZ ]]]]]]]]</param>
        /// <param name="sigma">Element stresses computed at resultPoints local element reference</param>
        public static IBasicElementResult Create(List<Point>resultPoints, RdstressCompRef[] stressComponents, double[] sigma) {
            return new BasicElementResult(resultPoints, stressComponents, sigma);
        }

        /// <summary>
        /// Create IBasicElementResult
        /// </summary>
        /// <param name="resultPoints">Result point in local element reference</param>
        /// <param name="stressComponents">Stress components ordering in sigma: RdstressComp.RDSTRX [, [RdstressComp.RDSTRY, [ RdstressComp.RDSTRZ [, [ RdstressComp.RDTXY [, [ RdstressComp.RDTXZ [, RdstressComp.RDTYZ ]]]]]]]]</param>
        /// <param name="sigma">Element stresses computed at resultPoints local element reference</param>
        /// <param name="forceComponents">Force components ordering in force: RdforcesComp.RDMOMENTX [, [ RdforcesComp.RDMOMENTY [, [ RdforcesComp.RDTFORCEX [, [ RdforcesComp.RDTFORCEY [, RdforcesComp.RDTFORCEXY ]]]]]]]</param>
        /// <param name="force">Element forces/moments computed at resultPoints local element reference</param>
        public static IBasicElementResult Create(List<Point> resultPoints, RdstressCompRef[] stressComponents, double[] sigma, RdforcesCompRef[] forceComponents, double[] force)
        {
            return new BasicElementResult(resultPoints, stressComponents, sigma, forceComponents, force);
        }
    }

    /// <summary>
    /// Class for implementation of IBasicElementResult to provide data for Sesam result computer
    /// </summary>
    public class BasicElementResult : IBasicElementResult, IBasicElementStressResult, IBasicElementForceResult
    {
        
        /// <summary>
        /// Constructor for  class for implementation of IBasicElementResult to 
        /// provide the element stresses with index corresponding to 
        /// ResultPoints: sigma = [sx1,sy1,...,syx1, sx2, sy2,..., sxy2....]
        /// StressComponents: RdstressComp.RDSTRX [, [RdstressComp.RDSTRY, [ RdstressComp.RDSTRZ [, [ RdstressComp.RDTXY [, [ RdstressComp.RDTXZ [, RdstressComp.RDTYZ ]]]]]]]]
        /// </summary>
        /// <param name="resultPoints">Result point in local element reference</param>
        /// <param name="stressComponents">Stress components ordering in sigma: RdstressComp.RDSTRX [, [RdstressComp.RDSTRY, [ RdstressComp.RDSTRZ [, [ RdstressComp.RDTXY [, [ RdstressComp.RDTXZ [, RdstressComp.RDTYZ ]]]]]]]]</param>
        /// <param name="sigma">Element stresses computed at resultPoints,stressComponents local element reference</param>
        public BasicElementResult(List<Point>resultPoints, RdstressCompRef[] stressComponents, double[] sigma)
        {
            // Only resultPoints is checked; a null stressComponents or sigma is stored as given.
            if (resultPoints == null)
                throw new ApplicationException("BasicStressResult - resultPoints are not set");

            // The point count is taken once here; the list is kept by reference, so later changes
            // to it are not reflected in this count.
            NumberOfResultPoints = resultPoints.Count;
            ResultPoints = resultPoints;
            StressComponents = stressComponents;
            Stress = sigma;
            // Stress-only results get empty force arrays rather than null, so readers can loop
            // over them without a null check; ForcesAreComputed is the flag to test.
            ForceComponents = Array.Empty<RdforcesCompRef>();
            Force = Array.Empty<double>(); 
            ForcesAreComputed = false;
        }
        
        /// <summary>
        /// Constructor for  class for implementation of IBasicElementResult to 
        /// provide the element stresses with index corresponding to 
        /// ResultPoints: sigma = [sx1,sy1,...,syx1, sx2, sy2,..., sxy2....]
        /// and the forces with index corresponding to
        /// ForceComponents: " RdforcesComp.RDMOMENTX [, [ RdforcesComp.RDMOMENTY [, [ RdforcesComp.RDTFORCEX [,[ RdforcesComp.RDTFORCEY [, RdforcesComp.RDTFORCEXY ]]]]]]]"
        /// </summary>
        /// <param name="resultPoints">Result point in local element reference</param>
        /// <param name="stressComponents">Stress components ordering in sigma: RdstressComp.RDSTRX [, [RdstressComp.RDSTRY, [ RdstressComp.RDSTRZ [, [ RdstressComp.RDTXY [, [ RdstressComp.RDTXZ [, RdstressComp.RDTYZ ]]]]]]]]</param>
        /// <param name="sigma">Element stresses computed at resultPoints,stressComponents local element reference</param>
        /// <param name="forceComponents">Force components ordering in force: RdforcesComp.RDMOMENTX [, [ RdforcesComp.RDMOMENTY [, [ RdforcesComp.RDTFORCEX [, [ RdforcesComp.RDTFORCEY [, RdforcesComp.RDTFORCEXY ]]]]]]]</param>
        /// <param name="force">Element forces/moments computed at resultPoints local element reference</param>
        public BasicElementResult(List<Point> resultPoints, RdstressCompRef[] stressComponents, double[] sigma, RdforcesCompRef[] forceComponents, double[] force)
        {
            if (resultPoints == null)
                throw new ApplicationException("BasicStressResult - resultPoints are not set");

            // No check ties the lengths of sigma or force to the number of points times the number
            // of components; callers must keep these consistent.
            NumberOfResultPoints = resultPoints.Count;
            ResultPoints = resultPoints;
            StressComponents = stressComponents;
            Stress = sigma;
            ForceComponents = forceComponents;
            Force = force;
            // Forces are reported as computed even when the force arrays passed in are empty.
            ForcesAreComputed = true;
        }
        #region IBasicElementResult Members

        public int NumberOfResultPoints { get; }

        public List<Point> ResultPoints { get; }

       
        public bool ForcesAreComputed { get; }
       
        public RdstressCompRef[]  StressComponents { get; }

        
        public double[] Stress { get; }

        #endregion
        #region IBasicElementForceResult Members
        public RdforcesCompRef[] ForceComponents { get; }


        public double[] Force { get; }
        #endregion
    }
}
