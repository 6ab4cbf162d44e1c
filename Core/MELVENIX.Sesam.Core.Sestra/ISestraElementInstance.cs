/*
 * Receives displacement instances, either per element as a node list or keyed by id, each with a
 * length conversion factor.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface ISestraElementInstance
    {
        void Instance(int elementId, double[] rdresref, List<double[]> rvnoddis, double conversionFactorLength);

        void Instance(double[] rdresref, IDictionary<int, double[]> displacements, double conversionFactorLength);
    }
}
