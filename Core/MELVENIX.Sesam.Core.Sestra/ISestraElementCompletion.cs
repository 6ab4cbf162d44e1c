/*
 * Callback for per-element results. Initialize receives an element's geometry, section data and
 * unit conversion factors. The Complete overloads signal finished displacements, one of them with
 * their result source, and CompleteModel marks the whole model done.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface ISestraElementCompletion
    {
        void Initialize(int internalElementId, int elementType, double[] gelth, double[] misosel, List<double[]> gcoords, double[] gelmnt1, IFiniteElementBeamProperties beamProperties, double conversionFactorLength, double conversionFactorForce);

        void Complete(IDisplacementResultSource resultSource);

        void Complete();

        void CompleteModel();
    }
}
